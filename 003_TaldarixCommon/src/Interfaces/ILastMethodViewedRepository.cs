namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Remembers the last method viewed.
    /// </summary>
    public interface ILastMethodViewedRepository
    {
        string LastMethodAccessed { get; set; }
    }
}
