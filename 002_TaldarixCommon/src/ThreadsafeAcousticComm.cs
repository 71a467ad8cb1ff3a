/*
 * Wraps an IAcoustic220Comm so every command on the instrument channel is serialized through
 * ExecuteLocked from ThreadsafeBase. Each call passes a text label describing itself and the same
 * two trailing arguments. Each method forwards to the matching method of the wrapped object and
 * returns its result unchanged. Methods with an out reply capture it in a local first, because a
 * C# lambda cannot assign an out parameter, and copy it to the caller afterwards.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class ThreadsafeAcousticComm : ThreadsafeBase, IAcoustic220Comm
    {
        /// <summary>
        /// The wrapped channel; calls made on it directly do not go through ExecuteLocked.
        /// </summary>
        private IAcoustic220Comm _acousticComm;
        
        public ThreadsafeAcousticComm (IAcoustic220Comm acousticComm)
        {
            _acousticComm = acousticComm;
        }

        public CommError SendCommand(ControlCommands cmd)
        {
            return ExecuteLocked($"ThreadsafeAcousticComm.SendCommand({cmd})", () =>
            {
                return _acousticComm.SendCommand(cmd);
            }, false, 10000);
        }

        public CommError SendCommand(ControlCommands cmd, out string reply, bool verifyReply = true)
        {
            reply = string.Empty;
            // Starting as empty gives the caller an empty reply if the delegate never assigns it.
            // The compiler also needs it definitely assigned before it is read after the locked
            // call.
            var innerReply = string.Empty;
            var retVal = ExecuteLocked($"ThreadsafeAcousticComm.SendCommand({cmd}, out reply, {verifyReply})", () =>
            {
                return _acousticComm.SendCommand(cmd, out innerReply, verifyReply);
            }, false, 10000);
            // Copied only after ExecuteLocked returns, so the caller sees the reply the wrapped
            // call produced.
            reply = innerReply;
            return retVal;
        }

        public CommError SendCommandWithArgument(InputControlCommands cmd, string argument)
        {
            return ExecuteLocked($"ThreadsafeAcousticComm.SendCommand({cmd})", () =>
            {
                return _acousticComm.SendCommandWithArgument(cmd, argument);
            }, false, 10000);
        }

        public CommError SendCommandWithArgument(InputControlCommands cmd, string argument, out string reply)
        {
            reply = string.Empty;
            var innerReply = string.Empty;
            var retVal = ExecuteLocked($"ThreadsafeAcousticComm.SendCommandWithArgument({cmd}, {argument}, out reply)", () =>
            {
                return _acousticComm.SendCommandWithArgument(cmd, argument, out innerReply);
            }, false, 10000);
            reply = innerReply;
            return retVal;
        }

        public CommError SendCommandWithFloatParam(InputControlCommands cmd, float param, out string reply)
        {
            reply = string.Empty;
            var innerReply = string.Empty;
            var retVal = ExecuteLocked($"ThreadsafeAcousticComm.SendCommandWithFloatParam({cmd}, {param}, out reply)", () =>
            {
                return _acousticComm.SendCommandWithFloatParam(cmd, param, out innerReply);
            }, false, 10000);
            reply = innerReply;
            return retVal;
        }

        public string SendDirectCommand(string cmd)
        {
            return ExecuteLocked("ThreadsafeAcousticComm.SendDirectCommand(" + cmd + ")", () =>
            {
                return _acousticComm.SendDirectCommand(cmd);
            }, false, 10000);
        }

        public CommError SendDirectCommand(string cmd, out string reply)
        {
            reply = string.Empty;
            var innerReply = string.Empty;
            var retVal = ExecuteLocked("ThreadsafeAcousticComm.SendDirectCommand(" + cmd + ", out reply)", () =>
            {
                return _acousticComm.SendDirectCommand(cmd, out innerReply);
            }, false, 10000);
            reply = innerReply;
            return retVal;
        }

        /// <summary>
        /// Sends through the wrapped SendReceiveCommand and uses the same label as
        /// SendDirectCommand, so the two calls look identical in that label.
        /// </summary>
        public string SendReceiveCommand(string cmd)
        {
            return ExecuteLocked("ThreadsafeAcousticComm.SendDirectCommand(" + cmd + ")", () =>
            {
                return _acousticComm.SendReceiveCommand(cmd);
            }, false, 10000);
        }
    }
}
