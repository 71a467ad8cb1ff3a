namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// A method step that waits (Taldarix.Common.DelayStep).
    /// </summary>
    public interface IDelayStep : IStep
    {
        float Duration { get; set; }
    }
}
