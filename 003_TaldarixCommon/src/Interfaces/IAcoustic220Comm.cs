namespace Taldarix.Common.Interfaces
{
    public interface IAcoustic220Comm
    {
        /// <summary>Send a command with no user params.</summary>
        /// <param name="cmd">The command to send</param>
        /// <returns>CommError.OK if successful.</returns>
        CommError SendCommand(ControlCommands cmd);

        /// <summary>Send a command to the device, and verify that the device acknowledges it.</summary>
        /// <param name="cmd">The command to send</param>
        /// <param name="reply">The string containing what the device replied with.</param>
        /// <param name="verifyReply">true to check the device replies with an ack (default true).</param>
        /// <returns>CommError.OK if successful.</returns>
        CommError SendCommand(ControlCommands cmd, out string reply, bool verifyReply = true);

        /// <summary>Sends a command to the device that expects a string argument.</summary>
        /// <param name="cmd">The command to send.</param>
        /// <param name="argument">Argument for the instrument. Must be in Hex!</param>
        /// <returns>CommError.OK if successful.</returns>
        CommError SendCommandWithArgument(InputControlCommands cmd, string argument);

        /// <summary>Sends a command to the device that expects a string argument.</summary>
        /// <param name="cmd">The command to send.</param>
        /// <param name="argument">Argument for the instrument.</param>
        /// <param name="reply">Output string, reply from the device</param>
        /// <returns>CommError.OK if successful.</returns>
        CommError SendCommandWithArgument(InputControlCommands cmd, string argument, out string reply);

        ///<summary>Sends a command to the instrument that expects a floating-point argument.</summary>
        ///<param name="cmd">The command to send.</param>
        ///<param name="param">floating-point argument for the command.</param>
        ///<param name="reply">Output string, reply from the device</param>
        ///<returns>CommError.OK if successful.</returns>
        CommError SendCommandWithFloatParam(InputControlCommands cmd, float param, out string reply);

        /// <summary>Sends a command directly to the instrument.</summary>
        /// <param name="cmd">The command to send.</param>
        /// <returns>Reply from server.</returns>
        string SendDirectCommand(string cmd);

        /// <summary>Sends a command directly to the instrument.</summary>
        /// <param name="cmd">The command to send.</param>
        /// <param name="reply">Reply from server.</param>
        /// <returns>CommError.OK if successful.</returns>
        CommError SendDirectCommand(string cmd, out string reply);

        /// <summary>Perform a synchronous send and receive.</summary>
        /// <param name="cmd">Command to send.</param>
        /// <returns>The reply.</returns>
        /// <remarks>Sends the command to the device, and looks to see if the device replied with an error.</remarks>
        /// <exception cref="System.IO.IOException">If the device replied with an error.</exception>
        string SendReceiveCommand(string cmd);
    }
}
