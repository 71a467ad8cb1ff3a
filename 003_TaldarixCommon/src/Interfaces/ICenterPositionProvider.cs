namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// What a motion controller may be handed at Init to learn the transducer's center position; every caller
    /// in this program hands it null.
    /// </summary>
    public interface ICenterPositionProvider
    {
    }
}
