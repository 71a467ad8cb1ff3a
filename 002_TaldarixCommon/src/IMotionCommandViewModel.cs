/*
 * Exposes get-only Prism DelegateCommands for homing, moving to named positions, stopping motion
 * and opening or closing the cover, so views can bind to them.
 */
using Prism.Commands;

namespace Taldarix.Common
{
    public interface IMotionCommandViewModel
    {
        DelegateCommand HomeCommand { get; }
        DelegateCommand MoveToLoadCommand { get; }
        DelegateCommand MoveToServiceCommand { get; }
        DelegateCommand MoveToStartCommand { get; }
        DelegateCommand MoveToRFIDCommand { get; }
        DelegateCommand StopMotionCommand { get; }
        DelegateCommand OpenCoverCommand { get; }
        DelegateCommand CloseCoverCommand { get; }
    }
}
