namespace Taldarix.SonoLab.MethodManager
{
    /// <summary>
    /// Remembers the last method viewed.
    /// </summary>
    public interface ILastMethodViewedRepository : ILastMethodAccessedRepository
    {
    }
}
