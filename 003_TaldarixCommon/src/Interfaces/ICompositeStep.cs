namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// A method step that holds inner steps (process and repeat steps).
    /// </summary>
    public interface ICompositeStep
    {
    }
}
