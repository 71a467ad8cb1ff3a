/*
 * Declares the instrument command surface: an IPAddress and Port endpoint, one Reply-returning
 * call per instrument action, and two events, where AfterReply's ReplyEventArgs pairs a Request
 * with its Reply. The three WaitUntil methods take the same optional waitFunction callback as the
 * polling methods in WaitHelpers.
 */
using System;

namespace Taldarix.SonoLab.APIClient.Interfaces
{
    public interface ICommandsObject
    {
        string IPAddress { get; set; }
        ushort Port { get; set; }
        bool MultipleRequestsPerConnection { get; set; }

        event EventHandler<RequestEventArgs> BeforeRequest;
        event EventHandler<ReplyEventArgs> AfterReply;

        Reply AbortMethod();
        Reply Connect();
        Reply DegasPumpControl(bool isOn);
        Reply Disconnect();
        Reply GetDeviceStatus();
        Reply GetMethodsList();
        Reply LightControl(bool isOn);
        Reply LoadAndRunMethod(string method);
        Reply LoadMethod(string method);
        Reply MoveCenter();
        Reply MoveHome();
        Reply MoveLoad();
        Reply MoveService();
        Reply MoveStart();
        Reply MoveRFIDScan();
        Reply OverrideDegas(bool isOverride);
        Reply OverrideTemp(bool isOverride);
        Reply PauseMethod();
        Reply ResumeMethod();
        Reply RunMethod();
        /// <summary>
        /// The StatusCode texts show the accepted restriction forms: "1,3,5-7" in general, a single
        /// column or range such as "4-6" for methods with scan steps, and "5-7,B-D" for
        /// point-transducer methods.
        /// </summary>
        Reply RunMethod(string positionRestrictions);
        Reply AdjustWaterLevel();
        Reply StopWater();
        Reply CirculateWater();
        Reply DrainWater();
        Reply CoverControl(bool isOpen);
        Reply AutoFillEnabled(bool isEnabled);
        Reply ScheduleEnabled(bool isEnabled);
        Reply Execute(string command, string args = null);
        Reply DownholderControl(bool isOpen);
        Reply GetDownholderIsOpen();
        Reply GetDownholderIsPlatePresent();
        Reply WaitUntilMethodIsDone(Action waitFunction = null, bool returnIfPaused = false);
        Reply WaitUntilWaterAdjustIsDone(Action waitFunction = null);
        Reply WaitUntilMoveIsDone(Action waitFunction = null);
    }
}
