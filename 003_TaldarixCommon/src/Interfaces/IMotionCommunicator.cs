using System;
using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public interface IMotionCommunicator
    {
        // On error, this will be set to a message saying what error occurred and what info was sent to
        // the motion controller to cause it.  This is important for supporting diagnositcs because pretty
        // much all calls to the motion controller are going to be indirect because the main MotionController
        // class is going to be hiding the commands in more async friendly functions that aren't going to throw
        // an exception.  Instead the exception here will be caught and stuffed into the exception field in
        // the main class as a result.
        //
        // After a successful command, this will be string.Empty.
        string LastCommandErrorDetails { get; }

        #region API

        string[] GAddresses();

        void GArrayDownload(string array_name, ref List<double> data, short first = -1, short last = -1);

        void GArrayDownloadFile(string Path);

        List<double> GArrayUpload(string array_name, short first = -1, short last = -1);

        void GArrayUploadFile(string path, string names);
        void GAssign(string ip, string mac);

        void GClose();

        string SendCommand(string command, bool dontReconnectIfTimeOut=false);

        void GFirmwareDownload(string filepath);

        string GInfo();

        byte GInterrupt();

        string[] GIpRequests();

        string GMessage();

        void GMotionComplete(string axes);

        void GOpen(string address);

        void GProgramDownload(string program, string preprocessor = "");

        void GProgramDownloadFile(string file_path, string preprocessor = "");

        string GProgramUpload();

        void GProgramUploadFile(string file_path);

        byte[] GRead();

        T GRecord<T>(bool async) where T : struct, IGDataRecord;

        void GRecordRate(double period_ms);

        void GTimeout(short timeout_ms);

        string GVersion();

        void GWrite(string buffer);

        /// <summary>
        /// Set to a function that closes any open connections, then opens a new connection
        /// to the motion controller.  Returns true on success.
        ///
        /// MotionController will attempt to call this function if we get a communications timeout,
        /// and that can suppress the timeout error.  The next call to a motion function will throw
        /// a timeout error if we can't restablish communications.
        /// </summary>
        Func<bool> TryReconnectAfterTimeout { get; set; }

        /// <summary>
        /// Set to a function to reinitialize values coming from the motion controller when
        /// the motion controller times out, and we manage to re-establish communications
        /// after the timeout.
        /// </summary>
        Action ReinitializeVariables { get; set; }

        #endregion Communication API
    }
}
