/*
 * Emulated IMotionCommunicator for running without controller hardware. Opening, closing, timeouts
 * and program-file downloads succeed without doing anything, SendCommand and GMessage return empty
 * strings, and the remaining members throw NotImplementedException. Code driven by this emulator
 * can therefore connect and send commands but cannot read data records, arrays or board
 * information.
 */
using System;
using System.Collections.Generic;
using Taldarix.Common.Interfaces;

namespace Taldarix.MotionController
{
    public class MotionCommunicatorEmulator : IMotionCommunicator
    {
        /// <summary>
        /// Neither delegate is invoked anywhere in this class; they only hold whatever callers
        /// assign.
        /// </summary>
        public Func<bool> TryReconnectAfterTimeout { get; set; }

        public Action ReinitializeVariables { get; set; }

        /// <summary>
        /// Each member written as "=&gt; throw" fails at call time, so a caller that reaches one
        /// gets NotImplementedException rather than an empty result.
        /// </summary>
        public string[] GAddresses() => throw new NotImplementedException();

        public void GArrayDownload(string array_name, ref List<double> data, short first = -1, short last = -1) => throw new NotImplementedException();

        public void GArrayDownloadFile(string Path) => throw new NotImplementedException();

        public List<double> GArrayUpload(string array_name, short first = -1, short last = -1) => throw new NotImplementedException();

        public void GArrayUploadFile(string path, string names) => throw new NotImplementedException();

        public void GAssign(string ip, string mac) => throw new NotImplementedException();

        public void GClose()
        {
            // no-op: the emulated board has no connection
        }

        public void GFirmwareDownload(string filepath) => throw new NotImplementedException();

        public string GInfo() => throw new NotImplementedException();

        public byte GInterrupt() => throw new NotImplementedException();

        public string[] GIpRequests() => throw new NotImplementedException();

        public string GMessage() => string.Empty; // the emulated board runs no Galil code that prints

        public void GMotionComplete(string axes) => throw new NotImplementedException();

        public void GOpen(string address)
        {
            // no-op: the emulated board has no connection
        }

        public void GProgramDownload(string program, string preprocessor = "") => throw new NotImplementedException();

        /// <summary>
        /// The file at file_path is not opened, so a missing or invalid path still succeeds here.
        /// </summary>
        public void GProgramDownloadFile(string file_path, string preprocessor = "")
        {
            // no-op
        }

        public string GProgramUpload() => throw new NotImplementedException();

        public void GProgramUploadFile(string file_path) => throw new NotImplementedException();

        public byte[] GRead() => throw new NotImplementedException();

        public T GRecord<T>(bool async) where T : struct, IGDataRecord => throw new NotImplementedException();

        public void GRecordRate(double period_ms) => throw new NotImplementedException();

        /// <summary>
        /// The requested timeout is discarded; later calls never wait.
        /// </summary>
        public void GTimeout(short timeout_ms)
        {
            // no-op
        }

        public string GVersion() => throw new NotImplementedException();

        public void GWrite(string buffer) => throw new NotImplementedException();

        /// <summary>
        /// Both the command text and the flag are ignored, and the empty reply is returned for
        /// every command, including queries whose answer the caller parses.
        /// </summary>
        public string SendCommand(string command, bool _)
        {
            return string.Empty;
        }

        /// <summary>
        /// Nothing in this class assigns the property, so it always reads null.
        /// </summary>
        public string LastCommandErrorDetails { get; private set; }
    }
}
