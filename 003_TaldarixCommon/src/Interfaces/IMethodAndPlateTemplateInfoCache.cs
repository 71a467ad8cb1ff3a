namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The method and plate information of the method templates.
    /// </summary>
    public interface IMethodAndPlateTemplateInfoCache : IMethodAndPlateInfoCache
    {
    }
}
