namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// A repository that can tell whether an item of the given name exists.
    /// </summary>
    public interface IExists
    {
        bool Exists(string name);
    }
}
