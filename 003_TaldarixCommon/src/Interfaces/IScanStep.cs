/*
 * An AFA step that describes a scan from StartPosition to EndPosition at a set Speed and
 * ScanDirection, all read-only.
 */
namespace Taldarix.Common.Interfaces
{
    public interface IScanStep : IAFAStep, IStep
    {
        HolderPosition StartPosition { get; }
        HolderPosition EndPosition { get; }
        float Speed { get; }
        ScanDirection ScanDirection { get; }
    }
}
