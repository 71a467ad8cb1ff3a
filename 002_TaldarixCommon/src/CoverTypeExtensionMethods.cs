namespace Taldarix.Common
{
    /// <summary>
    /// Class that provides helper extension methods to the CoverType enumeration class.
    /// </summary>
    public static class CoverTypeExtensionMethods
    {
        /// <summary>
        /// Returns whether cover is a lockable door
        /// </summary>
        /// <param name="cover">A <see cref="CoverType"/></param>
        /// <returns>True if cover is a lockable door</returns>
        public static bool IsLockable(this CoverType cover) => cover == CoverType.LockableDoor;

        /// <summary>
        /// Returns whether cover is a remote comamndable motorized cover
        /// </summary>
        /// <param name="cover">A <see cref="CoverType"/></param>
        /// <returns>True if cover is a remote comamndable motorized cover</returns>
        public static bool IsRemoteOpenable(this CoverType cover) => cover == CoverType.RemoteOpenableCover;

        /// <summary>
        /// Returns whether cover is a lockable door ONLY
        /// </summary>
        /// <param name="cover">A <see cref="CoverType"/></param>
        /// <returns>True if cover is a lockable door</returns>
        public static bool IsDoor(this CoverType cover) => cover == CoverType.LockableDoor;

        /// <summary>
        /// Return whether cover is manual cover or remote opening cover
        /// </summary>
        /// <param name="cover">A <see cref="CoverType"/></param>
        /// <returns>True if cover is a manual OR remote openable cover</returns>
        public static bool IsCover(this CoverType cover) => cover == CoverType.ManualCover || cover == CoverType.RemoteOpenableCover;
    }
}
