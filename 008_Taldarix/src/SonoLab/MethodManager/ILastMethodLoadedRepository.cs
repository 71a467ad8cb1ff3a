namespace Taldarix.SonoLab.MethodManager
{
    /// <summary>
    /// Remembers the last method loaded.
    /// </summary>
    public interface ILastMethodLoadedRepository : ILastMethodAccessedRepository
    {
    }
}
