/*
 * A composite step with a read-only repeat count.
 */
namespace Taldarix.Common.Interfaces
{
    public interface IRepeatStep : ICompositeStep, IStep
    {
        int Repeats { get; }
    }
}
