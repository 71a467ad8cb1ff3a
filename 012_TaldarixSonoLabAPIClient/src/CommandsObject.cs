using System;
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.SonoLab.APIClient
{
    /// <summary>
    /// The Commands library as an object (for scripts and the cluster manager). It shares the connection
    /// settings of Commands and raises BeforeRequest/AfterReply for the requests it sends.
    /// </summary>
    public class CommandsObject : ICommandsObject
    {
        public event EventHandler<RequestEventArgs> BeforeRequest;
        public event EventHandler<ReplyEventArgs> AfterReply;

        public string IPAddress {
            get { return Commands.IPAddress; }
            set { Commands.IPAddress = value; }
        }

        public ushort Port {
            get { return Commands.Port; }
            set { Commands.Port = value; }
        }

        public RetryLevel RetryLevel {
            get { return Commands.RetryLevel; }
            set { Commands.RetryLevel = value; }
        }

        public bool MultipleRequestsPerConnection {
            get { return Commands.MultipleRequestsPerConnection; }
            set { Commands.MultipleRequestsPerConnection = value; }
        }

        internal void OnBeforeRequest(RequestEventArgs e) => BeforeRequest?.Invoke(this, e);

        internal void OnAfterReply(ReplyEventArgs e) => AfterReply?.Invoke(this, e);

        // Runs a Commands call with this object as the one that raises the request events
        private Reply Send(Func<Reply> commandsCall)
        {
            CommandsObject previousCaller = Command.Caller;
            Command.Caller = this;
            try
            {
                return commandsCall();
            }
            finally
            {
                Command.Caller = previousCaller;
            }
        }

        public Reply BasicRequest(RequestType requestType) => Send(() => Command.BasicRequest(requestType));

        public Reply AbortMethod() => Send(Commands.AbortMethod);
        public Reply Connect() => Send(Commands.Connect);
        public Reply DegasPumpControl(bool isOn) => Send(() => Commands.DegasPumpControl(isOn));
        public Reply Disconnect() => Send(Commands.Disconnect);
        public Reply GetDeviceStatus() => Send(Commands.GetDeviceStatus);
        public Reply GetMethodsList() => Send(Commands.GetMethodsList);
        public Reply LightControl(bool isOn) => Send(() => Commands.LightControl(isOn));
        public Reply LoadAndRunMethod(string method) => Send(() => Commands.LoadAndRunMethod(method));
        public Reply LoadMethod(string method) => Send(() => Commands.LoadMethod(method));
        public Reply MoveCenter() => Send(Commands.MoveCenter);
        public Reply MoveHome() => Send(Commands.MoveHome);
        public Reply MoveLoad() => Send(Commands.MoveLoad);
        public Reply MoveService() => Send(Commands.MoveService);
        public Reply MoveStart() => Send(Commands.MoveStart);
        public Reply MoveRFIDScan() => Send(Commands.MoveRFIDScan);
        public Reply OverrideDegas(bool isOverride) => Send(() => Commands.OverrideDegas(isOverride));
        public Reply OverrideTemp(bool isOverride) => Send(() => Commands.OverrideTemp(isOverride));
        public Reply PauseMethod() => Send(Commands.PauseMethod);
        public Reply ResumeMethod() => Send(Commands.ResumeMethod);
        public Reply RunMethod() => Send(() => Commands.RunMethod());
        public Reply RunMethod(string positionRestrictions) => Send(() => Commands.RunMethod(positionRestrictions));
        public Reply AdjustWaterLevel() => Send(Commands.AdjustWaterLevel);
        public Reply StopWater() => Send(Commands.StopWater);
        public Reply CirculateWater() => Send(Commands.CirculateWater);
        public Reply DrainWater() => Send(Commands.DrainWater);
        public Reply CoverControl(bool isOpen) => Send(() => Commands.CoverControl(isOpen));
        public Reply AutoFillEnabled(bool isEnabled) => Send(() => Commands.AutoFillEnabled(isEnabled));
        public Reply ScheduleEnabled(bool isEnabled) => Send(() => Commands.ScheduleEnabled(isEnabled));
        public Reply Execute(string command, string args = null) => Send(() => Commands.Execute(command, args));
        public Reply DownholderControl(bool isOpen) => Send(() => Commands.DownholderControl(isOpen));
        public Reply GetDownholderIsOpen() => Send(Commands.GetDownholderIsOpen);
        public Reply GetDownholderIsPlatePresent() => Send(Commands.GetDownholderIsPlatePresent);

        public Reply WaitUntilMethodIsDone(Action waitFunction = null, bool returnIfPaused = false) => Send(() => Commands.WaitUntilMethodIsDone(waitFunction, returnIfPaused));
        public Reply WaitUntilWaterAdjustIsDone(Action waitFunction = null) => Send(() => Commands.WaitUntilWaterAdjustIsDone(waitFunction));
        public Reply WaitUntilMoveIsDone(Action waitFunction = null) => Send(() => Commands.WaitUntilMoveIsDone(waitFunction));
    }
}
