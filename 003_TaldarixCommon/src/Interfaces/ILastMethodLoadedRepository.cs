namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Remembers the last method loaded.
    /// </summary>
    public interface ILastMethodLoadedRepository
    {
        string LastMethodAccessed { get; set; }
    }
}
