namespace Taldarix.SonoLab.MethodManager
{
    /// <summary>
    /// Remembers the last method opened.
    /// </summary>
    public interface ILastMethodAccessedRepository
    {
        string LastMethodAccessed { get;  set; }
    }
}
