/*
 * A read-only pairing of a step and a name, the element type of INibletList.
 */
namespace Taldarix.Common.Interfaces
{
    public interface INiblet
    {
        #region Fields

        IStep Step { get; }
        string Name { get; }

        #endregion
    }
}
