using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.SonoLab.APIClient {
    /// <summary>
    /// This is a library to simplify the code needed to send commands to the SonoLab via the API
    /// </summary>
    public static class Commands {
        /// <summary>
        /// IPAddress of the SonoLab. You need to set this before sending any commands
        /// </summary>
        public static string IPAddress {
            get { return Command.IPAddress; }
            set { Command.IPAddress = value; }
        }

        /// <summary>
        /// Port that the SonoLab is listening on. You need to set this before sending any commands 
        /// </summary>
        public static ushort Port {
            get { return Command.Port; }
            set { Command.Port = value; }
        }

        /// <summary>
        /// RetryLevel of Commands. Determines whether they will be resent if the initial attempt fails. The RetryLevels are None, Low, and High
        /// </summary>
        public static RetryLevel RetryLevel {
            get { return Command.RetryLevel; }
            set { Command.RetryLevel = value; }
        }


        /// <summary>
        /// If true, the connection to the SonoLab will remain open between commands.
        /// If false, a new connection will be made for each command and will be closed after the response is read.
        /// The default is true which allows for more efficient communication between the client and the server.
        /// </summary>
        public static bool MultipleRequestsPerConnection {
            get { return Command.MultipleRequestsPerConnection; }
            set { Command.MultipleRequestsPerConnection = value; }
        }

        /// <summary>
        /// Blocking command that makes an initial connection to the SonoLab so that subsequent commands are faster.
        /// If not called before a subsequent command the first command will simply initialize the connection.
        /// </summary>
        /// <returns>The reply from the connect command</returns>
        public static Reply Connect() {
            return Command.BasicRequest(RequestType.Connect);
        }

        /// <summary>
        /// Blocking command that gracefully closes the connection to the SonoLab.
        /// </summary>
        /// <returns>The reply from the disconnect command</returns>
        public static Reply Disconnect() {
            return Command.BasicRequest(RequestType.Disconnect);
        }

        /// <summary>
        /// Blocking command that controls the dega pump to either be turned on or off
        /// </summary>
        /// <param name="isOn">Whether the pump should be turned on or off</param>
        /// <returns>The reply from the degas pump control request</returns>
        public static Reply DegasPumpControl(bool isOn) {
            return Command.ParameterizedRequest(RequestType.DegasPumpControl, ArgHelper.Arg(isOn));
        }

        /// <summary>
        /// Blocking command that controls the light of the SonoLab either be on or off
        /// </summary>
        /// <param name="isOn">Whether the light should be turned on or off</param>
        /// <returns>The reply from the light control request</returns>
        public static Reply LightControl(bool isOn) {
            return Command.ParameterizedRequest(RequestType.LightControl, ArgHelper.Arg(isOn));
        }

        /// <summary>
        /// Blocking command that overrides the DEGAS error in the SonoLab UI
        /// </summary>
        /// <param name="isOverride">Whether the error is overridden or no</param>
        /// <returns>The reply from the override degas request</returns>
        public static Reply OverrideDegas(bool isOverride) {
            return Command.ParameterizedRequest(RequestType.OverrideDegas, ArgHelper.Arg(isOverride));
        }

        /// <summary>
        /// Blocking command that overrides the Temp error in the SonoLab UI
        /// </summary>
        /// <param name="isOverride">Whether the error is overridden or no</param>
        /// <returns>The reply from the override temp request</returns>
        public static Reply OverrideTemp(bool isOverride) {
            return Command.ParameterizedRequest(RequestType.OverrideTemp, ArgHelper.Arg(isOverride));
        }

        /// <summary>
        /// Blocking command that gets a list of methods available on the SonoLab
        /// </summary>
        /// <returns>The reply from the get methods list request</returns>
        public static Reply GetMethodsList() {
            return Command.BasicRequest(RequestType.GetMethodsList);
        }

        /// <summary>
        /// Blocking command that gets the current status of the SonoLab
        /// </summary>
        /// <returns>The reply from the get device status request</returns>
        public static Reply GetDeviceStatus() {
            return Command.BasicRequest(RequestType.GetDeviceStatus);
        }

        /// <summary>
        /// Blocking command that loads a method in the SonoLab
        /// </summary>
        /// <param name="method"><e>String</e>. The method to load in the SonoLab</param>
        /// <returns>The reply from the load method request</returns>
        public static Reply LoadMethod(string method) {
            return Command.ParameterizedRequest(RequestType.LoadMethod, ArgHelper.Arg(method));
        }

        /// <summary>
        /// Blocking command that runs the method that has been loaded in the SonoLab.
        /// </summary>
        /// <returns>The reply from the run method request</returns>
        public static Reply RunMethod() {
            return Command.BasicRequest(RequestType.RunMethod);
        }

        /// <summary>
        /// Blocking command that loads and runs the method that has been loaded in the SonoLab.
        /// </summary>
        /// <returns>The reply from the run method request</returns>
        public static Reply LoadAndRunMethod(string method) {
            var loadResponse = LoadMethod(method);
            if (loadResponse.RequestResult) {
                return Command.BasicRequest(RequestType.RunMethod);
            }

            return loadResponse;
        }

        /// <summary>
        /// Blocking command that runs the method that has been loaded in the SonoLab.
        /// </summary>
        /// <param name="positionRestrictions">Optional argument. If present limits set to all valid doses after the position specified</param>
        /// <returns>The reply from the run method request</returns>
        public static Reply RunMethod(string positionRestrictions) {
            return Command.ParameterizedRequest(RequestType.RunMethod, ArgHelper.Arg(positionRestrictions));
        }

        /// <summary>
        /// Blocking command that resumes the method that has been loaded in the SonoLab. It will resume an idle method or a paused method.
        /// </summary>
        /// <returns>The reply from the resume method request</returns>
        public static Reply ResumeMethod() {
            return Command.BasicRequest(RequestType.ResumeMethods);
        }

        /// <summary>
        /// Blocking command that pauses the method that is running in the SonoLab
        /// </summary>
        /// <returns>The reply from the pause method request</returns>
        public static Reply PauseMethod() {
            return Command.BasicRequest(RequestType.PauseMethods);
        }

        /// <summary>
        /// Blocking command that aborts the method that is running in the SonoLab.
        /// </summary>
        /// <returns>The reply from the abort method request</returns>
        public static Reply AbortMethod() {
            return Command.BasicRequest(RequestType.AbortMethods);
        }

        /// <summary>
        /// Blocking command that completes the initial setup of the SonoLab.
        /// In normal use of the SonoLab:
        ///   The motor controlling the plate loader goes through the load position when the OEM module is installed.
        ///   Please See the installation manual for more information.
        /// </summary>
        /// <returns>The reply from the move home request</returns>
        public static Reply MoveHome() {
            return Command.BasicRequest(RequestType.MoveHome);
        }

        /// <summary>
        /// Blocking command that moves the plate loader to the load position.
        /// 
        /// Note that at least one move must be completed in which the plate loader traverses the load position
        /// on startup. Please see the sample flow and the system user manual for more information about starting the system
        /// </summary>
        /// <returns>The reply from the move load request</returns>
        public static Reply MoveLoad() {
            return Command.BasicRequest(RequestType.MoveToLoadPosition);
        }

        /// <summary>
        /// Blocking command that moves the plate loader to the center position.
        /// </summary>
        /// <returns>The reply from the move center request</returns>
        public static Reply MoveCenter() {
            return Command.BasicRequest(RequestType.MoveToRestPosition);
        }

        /// <summary>
        /// Blocking command that moves the plate loader to the service position.
        /// </summary>
        /// <returns>The reply from the move service request</returns>
        public static Reply MoveService() {
            return Command.BasicRequest(RequestType.MoveToServicePosition);
        }

        /// <summary>
        /// Blocking command that moves the plate loader to the start position.
        /// </summary>
        /// <returns>The reply from the move start request</returns>
        public static Reply MoveStart() {
            return Command.BasicRequest(RequestType.MoveToProcessPosition);
        }

        /// <summary>
        /// Blocking command that moves the plate loader to the RFID scan position.
        /// </summary>
        /// <returns>The reply from the move RFID scan request</returns>
        public static Reply MoveRFIDScan() {
            return Command.BasicRequest(RequestType.MoveToCarouselPosition);
        }

        /// <summary>
        /// Blocking command that adjusts the water level of the SonoLab. The command will not wait until the water is adjusted before returning.
        /// To wait for the water adjust to complete you need to call Commands.WaitUntilWaterAdjustIsDone.
        /// </summary>
        /// <returns>The reply from the adjust water level request</returns>
        public static Reply AdjustWaterLevel() {
            return Command.BasicRequest(RequestType.AdjustWaterLevel);
        }

        /// <summary>
        /// Blocking command that stops the water level adjust from running.
        /// </summary>
        /// <returns>The reply from the stop water request</returns>
        public static Reply StopWater() {
            return Command.BasicRequest(RequestType.StopWater);
        }

        /// <summary>
        /// Blocking command that starts water circulation
        /// </summary>
        /// <returns>The reply from the circulate water request</returns>
        public static Reply CirculateWater() {
            return Command.BasicRequest(RequestType.CirculateBath);
        }

        /// <summary>
        /// Blocking command that drains the SonoLab of water. This is a slow process and you will likely see some requets time out.
        /// </summary>
        /// <returns>The reply from the drain water request</returns>
        public static Reply DrainWater() {
            return Command.BasicRequest(RequestType.DrainBath);
        }

        /// <summary>
        /// Blocking command that controls the cover of the SonoLab
        /// </summary>
        /// <param name="isOpen">Whether the cover should be open or close</param>
        /// <returns>The reply from the cover control request</returns>
        public static Reply CoverControl(bool isOpen) {
            return Command.ParameterizedRequest(RequestType.CoverControl, ArgHelper.Arg(isOpen));
        }

        /// <summary>
        /// Blocking command that controls the autofill of the SonoLab
        /// </summary>
        /// <param name="isEnabled">Whether the autofill should be enabled</param>
        /// <returns>The reply from the autofill control request</returns>
        public static Reply AutoFillEnabled(bool isEnabled) {
            return Command.ParameterizedRequest(RequestType.SetAutoFillEnable, ArgHelper.Arg(isEnabled));
        }

        /// <summary>
        /// Blocking command that controls the scheduled sample processing on the SonoLab
        /// </summary>
        /// <param name="isEnabled">Whether the scheduled sample processing should be enabled</param>
        /// <returns>The reply from the scheduled samples control request</returns>
        public static Reply ScheduleEnabled(bool isEnabled) {
            return Command.ParameterizedRequest(RequestType.SetScheduleEnable, ArgHelper.Arg(isEnabled));
        }

        /// <summary>
        /// Executes command with the specified arguments.
        /// </summary>
        /// <param name="command">The command to execute (cannot be null or empty).</param>
        /// <param name="args">The arguments to pass to the command (cannot be null or empty).</param>
        /// <returns>The reply from the Execute request</returns>
        public static Reply Execute(string command, string args = null) {
            command = (command ?? string.Empty).Trim();

            if (args == null) return Command.ParameterizedRequest(RequestType.Execute, new string[] { command });
            return Command.ParameterizedRequest(RequestType.Execute, new string[] { command, args.Trim() });
        }

        /// <summary>
        /// Blocking command that controls the SonoLab downholder
        /// </summary>
        /// <param name="isOpen">Whether the downholder should be open or close</param>
        /// <returns>The reply from the downholder request</returns>
        public static Reply DownholderControl(bool isOpen) {
            return Command.ParameterizedRequest(RequestType.DownholderControl, ArgHelper.Arg(isOpen));
        }

        /// <summary>
        /// Blocking command that to determine if the downholder is open
        /// </summary>
        /// <returns>Returns "true" or "false" in the Reply.ResponseArgs property </returns>
        public static Reply GetDownholderIsOpen() {
            return Command.BasicRequest(RequestType.GetDownholderIsOpen);
        }

        /// <summary>
        /// Blocking command that to determine if a plate (sample holder) is present on the downholder
        /// </summary>
        /// <returns>Returns "true" or "false" in the Reply.ResponseArgs property </returns>
        public static Reply GetDownholderIsPlatePresent() {
            return Command.BasicRequest(RequestType.GetDownholderIsPlatePresent);
        }

        /// <summary>
        /// Convenience function to periodically (every 5 s) check if the SonoLab is done running its currently loaded method.
        /// The call will block until the method is completed or one of the error conditions are true.
        /// </summary>
        /// <param name="waitFunction"> [Optional] Used for GUI applications. This function will be called every time it has waited 1 s. If not specified Thread.Sleep(1000) is called.</param>
        /// <param name="returnIfPaused">If true then if the method is paused then the function will exit. If false the function will continue till the method completes or is aborted.</param>
        /// <returns>Last Device status message</returns>
        public static Reply WaitUntilMethodIsDone(System.Action waitFunction = null, bool returnIfPaused = false) {
            return Command.WaitUntilMethodIsDone(waitFunction, returnIfPaused);

        }

        /// <summary>
        /// Convenience function to periodically (every 5 s) check if the SonoLab is done adjusting the water level.
        /// The call will block until the water level is done being adjusted.
        /// </summary>
        /// <param name="waitFunction"> [Optional] Used for GUI applications. This function will be called every time it has waited 1 s. If not specified Thread.Sleep(1000) is called.</param>
        /// <returns>Last Device status message</returns>
        public static Reply WaitUntilWaterAdjustIsDone(System.Action waitFunction = null) {
            return Command.WaitUntilWaterAdjustIsDone(waitFunction);
        }

        /// <summary>
        /// Convenience function to periodically (every 5 s) check if the SonoLab is done somewhere the plate loader is moving to via the Move... commands.
        /// This function should not be called after a method has been executed.
        /// </summary>
        /// <param name="waitFunction"> [Optional] Used for GUI applications. This function will be called every time it has waited 1 s. If not specified Thread.Sleep(1000) is called.</param>
        /// <returns>Last Device status message</returns>
        public static Reply WaitUntilMoveIsDone(System.Action waitFunction = null) {
            return Command.WaitUntilMoveIsDone(waitFunction);
        }
    }
}
