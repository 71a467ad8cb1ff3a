namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Use this to decided when code should be run within SonoLab or within ClusterManager.  Use this to protect
    /// places that would blow up or have other issues if run outside of SonoLab.
    /// </summary>
    public static class ApplicationTypeExtensionMethods
    {
        public static bool IsSonoLab(this ApplicationType applicationType)
        {
            return applicationType == ApplicationType.SonoLab;
        }

        public static bool IsMethodAndPlateEditor(this ApplicationType applicationType)
        {
            return applicationType == ApplicationType.MethodAndPlateEditor;
        }
        public static bool IsClusterManager(this ApplicationType applicationType)
        {
            return applicationType == ApplicationType.ClusterManager;
        }

        public static bool IsNotSonoLab(this ApplicationType applicationType)
        {
            return !applicationType.IsSonoLab();
        }

        public static bool IsNotClusterManager(this ApplicationType applicationType)
        {
            return !applicationType.IsClusterManager();
        }
    }
}
