using System;
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Keeps the device status that the remote API reports.
    /// </summary>
    public interface IDeviceStatusManager
    {
        void Enable();
        void Disable();
        DeviceStatus GetDeviceStatus();
        void RunMotionAction(Action action);
    }
}
