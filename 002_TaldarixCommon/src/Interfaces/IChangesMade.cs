namespace Taldarix.Common.Interfaces;

/// <summary>
/// A screen naively should not act upon the Cancel or escape keys, but then if the user
/// had made changes and tries to escape out... many screens do just that.  By this being an
/// interface, screens can trivially implement it by using, say IsDirty state, to indicate that
/// changes were made.
/// </summary>
public interface IChangesMade
{
    bool ChangesMade { get; set; }
}
