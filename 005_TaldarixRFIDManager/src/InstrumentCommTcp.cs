/*
 * Talks to the RFID bit converter over TCP through one TcpReceiver, which the constructor creates,
 * Connect recreates when it is missing, and Disconnect or Dispose set back to null. Every read
 * goes through ReadSynchronous, which turns a missing or disconnected receiver and most read
 * errors into an empty array instead of an exception. ReadAsync builds a reply by polling
 * ReadSynchronous in ReadBytes until a caller-supplied check accepts the bytes gathered so far, or
 * until 6000 ms pass, and then reports the timeout as a partial or an empty read. Write and the
 * reset command send raw bytes and report failure as false.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;

namespace Taldarix.RFIDManager
{
    public class InstrumentCommTcp : ITcpDeviceComm
    {
        // This timeout was established on the ProMag instrument and is a tested value.
        private const int RFID_IO_TIMEOUT = 6000;

        /// <summary>
        /// Taldarix Generic TCP Receiver
        /// </summary>
        private TcpReceiver _tcpReceiver = null;

        /// <summary>
        /// Run-Time Log
        /// </summary>
        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Indicates that the TcpReceiver has been disposed
        /// </summary>
        private bool _receiverDisposed = false;

        /// <summary>
        /// RFID Comm Constructor
        /// </summary>
        public InstrumentCommTcp()
        {
            // Construction never throws: a failed InitTcpReceiver is only logged, and _tcpReceiver
            // stays null until Connect creates it.
            try
            {
                InitTcpReceiver();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString(), ex);
            }
        }

        /// <summary>
        /// Initialize the TcpReceiver
        /// </summary>
        private void InitTcpReceiver()
        {
            // Replacing a live receiver would drop it undisposed with its RemoteDisconnect handler
            // still attached, so callers must dispose it and set it to null first.
            if (_tcpReceiver != null )
                throw new InvalidOperationException("Dispose the existing TcpReceiver before initializing a new one.");
            
            _tcpReceiver = new TcpReceiver
            {
                // Valores Originali dell'RFID.
                SendTimeout = RFID_IO_TIMEOUT,
                ReadTimeout = RFID_IO_TIMEOUT,
                ConnectionTimeout = 1000
            };

            // Event Handler - Connection Lost
            _tcpReceiver.RemoteDisconnect += HandleRemoteDisconnect;
        }

        /// <summary>
        /// RFID Connection Status
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // A null receiver, left by Disconnect, Dispose or a failed constructor, counts as
                // not connected.
                return _tcpReceiver?.IsConnected ?? false;
            }
        }

        /// <summary>
        /// Connect to RFID Bit Converter
        /// </summary>
        public Task<bool> Connect()
        {
            // The work runs on a thread-pool thread; socket and other errors are logged and give a
            // false result instead of a faulted task.
            return Task.Run(() =>
            {
                // Recreates the receiver after Disconnect or Dispose has set it to null, so the
                // same object can connect again.
                if (_tcpReceiver == null)
                    InitTcpReceiver();

                // Connected?
                if (_tcpReceiver.IsConnected)
                    return true;

                try
                {
                    _logger.Info("Connecting to RFID BitConverter at " + InstrumentConfiguration.RFID_IP_Address + ":" + InstrumentConfiguration.RFID_IP_Port);
                    _tcpReceiver.Connect(InstrumentConfiguration.RFID_IP_Address, InstrumentConfiguration.RFID_IP_Port);
                    _logger.Info("...connected");
                    return true;
                }
                catch (SocketException sex)
                {
                    // ErrorCode is logged in hex, e.g. 10061 is written as 0x274D.
                    _logger.Error("Socket exception occurred while trying to connect to RFID BitConverter (0x" + sex.ErrorCode.ToString("X") + "):" + Environment.NewLine + sex.ToString(), sex);
                    return false;
                }
                catch (Exception ex)
                {
                    _logger.Error("Exception occurred while trying to connect to RFID BitConverter:" + Environment.NewLine + ex.ToString(), ex);
                    return false;
                }                
            }
            );
        }

        /// <summary>
        /// Disconnect from RFID
        /// </summary>
        public void Disconnect()
        {
            // Disconnected?
            if (_tcpReceiver == null)
                return;

            // A receiver that is already disconnected is left in place; only a connected one is
            // disposed and dropped.
            if (!_tcpReceiver.IsConnected)
                return;

            _tcpReceiver.Dispose();
            // Clearing the field makes IsConnected false and lets the next Connect build a fresh
            // receiver.
            _tcpReceiver = null;
        }

        /// <summary>
        /// Dispose of the Bit Converter's TcpReceiver
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes every Dispose call after the first do nothing.
            if (!_receiverDisposed)
            {
                // With disposing false only the flag is set; the receiver is released only on the
                // disposing path.
                if (disposing)
                {
                    if (_tcpReceiver != null)
                    {
                        _tcpReceiver.Dispose();
                        _tcpReceiver = null;
                    }
                }

                _receiverDisposed = true;
            }
        }

        /// <summary>
        /// Dispose of RFID Comm object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// One shared zero-length array stands for "nothing read"; ReadBytes adds it to its buffer
        /// as zero bytes.
        /// </summary>
        private static byte[] NO_DATA = new byte[0];
        private byte[] ReadSynchronous()
        {
            // Connected?
            if (_tcpReceiver == null)
                return NO_DATA;

            // A closed connection gives empty data rather than an exception, so a polling caller
            // keeps looping until its own time limit.
            if (!_tcpReceiver.IsConnected)
                return NO_DATA;

            try
            {
                var result = _tcpReceiver.Read();
                _logger.Info("...Read() returned *" + result.ByteArrayToHexString() + "*");
                return result;
            }
            catch (AggregateException ax) when (ax.InnerException is TimeoutException)
            {
                // A wrapped timeout is logged and rethrown unwrapped, so ReadBytes ends at once
                // instead of waiting for its own limit.
                _logger.Error("Exception occurred while trying to read RFID:" + Environment.NewLine + ax.InnerException, ax);
                throw ax.InnerException;
            }
            catch (AggregateException ax)
            {
                // Any other aggregated failure is logged and treated as no data.
                _logger.Error($"Exception occurred while trying to read RFID:{Environment.NewLine}{ax.InnerException}",ax);
                return NO_DATA;
            }
            catch (Exception ex) when (!(ex is TimeoutException))
            {
                // The filter lets a bare TimeoutException pass through uncaught; every other
                // exception becomes no data.
                _logger.Error("Exception occurred while trying to read RFID:" + Environment.NewLine + ex.ToString(), ex);
                return NO_DATA;
            }
        }


        /// <summary>
        /// Read from Taldarix Device
        /// </summary>
        public byte[] Read()
        {
            // A single read with no completion check, under the same empty-array and timeout rules
            // as ReadSynchronous.
            return ReadSynchronous();
        } // Read()

        /// <summary>
        /// Marked async but has no await, so it runs to the end on the caller's thread and returns
        /// a task that has already finished; a thrown TimeoutException is stored in that task
        /// rather than thrown directly.
        /// </summary>
        private async Task<int> ReadBytes(List<byte> readSoFar, Func<byte[], bool> checkReplyIsComplete)
        {
            bool stillReading = true;
            Stopwatch sw = Stopwatch.StartNew();

            do
            {
                byte[] response = ReadSynchronous();
                int bytesRead = response.Length;
                // Bytes go into the caller's list, so whatever arrived before a timeout is still
                // there for ReadAsync to report.
                readSoFar.AddRange(response);

                // The check sees the whole buffer on each pass, not just the latest chunk, so it
                // can recognise a reply split across several reads.
                bool isReplyComplete = checkReplyIsComplete.Invoke(readSoFar.ToArray());
                if (isReplyComplete)
                {
                    stillReading = false;
                }
                else
                {
                    // Elapsed time counts from the start of the whole call and is checked only
                    // after an incomplete pass. Example: if every read returns no data at once,
                    // the 100 ms sleeps allow about 60 passes before 6000 ms is exceeded.
                    if (sw.ElapsedMilliseconds > RFID_IO_TIMEOUT)
                    {
                        string msg = string.Format("ReadBytes timed out after {0} milliseconds", sw.ElapsedMilliseconds);
                        _logger.Warn(msg);
                        throw new TimeoutException(msg);
                    }

                    string bytes = bytesRead == 1 ? "byte" : "bytes";
                    _logger.Info(string.Format("...read {0} {1}. Buffer contains {2}", bytesRead, bytes, readSoFar.ToArray().ByteArrayToHexString(false)));

                    // Pauses between polls so that an idle connection is not read in a tight loop.
                    Thread.Sleep(100);
                } // if-else
            }
            while (stillReading);

            _logger.Info("Exiting anonymous read task");

            // ReadAsync does not use this count; it reads the list directly.
            return readSoFar.Count;
        }

        /// <summary>
        /// The int parameter is ignored; the time limit is always RFID_IO_TIMEOUT.
        /// </summary>
        public async Task<byte[]> ReadAsync(int _, Func<byte[], bool> checkReplyIsComplete)
        {
            if (checkReplyIsComplete == null)
                throw new ArgumentNullException(nameof(checkReplyIsComplete), "Function to check for complete reply is required");

            List<byte> readSoFar = new List<byte>();
            // ReadBytes runs its whole read loop here, before Wait is reached.
            var readTask = ReadBytes(readSoFar, checkReplyIsComplete);

            byte[] allBytesRead = new byte[0];

            try
            {
                // Wait rethrows a stored failure wrapped in AggregateException, which the catch
                // below picks out by the type of its inner exception.
                readTask.Wait();
                allBytesRead = readSoFar.ToArray();
                _logger.Info("allBytesRead = " + allBytesRead.ByteArrayToHexString());

                return allBytesRead;
            }
            catch (AggregateException ae) when (ae.InnerException is TimeoutException)
            {
                // A timeout becomes an RFID exception: PartialRead if any bytes had arrived, with
                // those bytes in the message, otherwise ReadFailure. Other aggregated failures
                // propagate unchanged.
                allBytesRead = readSoFar.ToArray();
                if (allBytesRead.Length != 0)
                    throw new SonoLabRFIDException("Timeout while reading from RFID. Some bytes read before timeout: " + allBytesRead.ByteArrayToHexString(), SonoLabRFIDException.RFIDErrorType.PartialRead, CommError.Timeout);
                else
                    throw new SonoLabRFIDException("Timeout while reading from RFID. No bytes read before timeout", SonoLabRFIDException.RFIDErrorType.ReadFailure, CommError.Timeout);
            }
        }

        /// <summary>
        /// Write to RFID Bit Converter
        /// </summary>
        /// <param name="message">raw data</param>
        public bool Write(byte[] message)
        {
            // Log Character Buffer Array in Text (if enabled)
            _logger.Info("Sending RFID Message: " + message.ByteArrayToHexString());

            // A failed send, including one made with no receiver after Disconnect, is logged and
            // reported as false instead of thrown.
            try
            {
                // Send Character Buffer
                _tcpReceiver.Send(message);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error("Exception while writing to RFID:" + Environment.NewLine + e.ToString(), e);
                return false;
            }
        } // Write()

        /// <summary>
        /// This command causes the Bit Converter box to restart. After this command, the status LED flashes twice
        /// before going off. (LCD controllers subsequently require a ~18-second optimization before scanning can resume.)
        /// The reset while take approximatey 1.5 seconds. After the reset, the BC100 comes back at 130ms 
        /// (LCD controllers require depends on the Iteration RFID)
        /// </summary>
        public void ResetBitConverterBox()
        {
            // A fixed 8-byte command; no reply is read after it is sent.
            byte[] RESET_BIT_CONVERTER = new byte[] { 0x55, 0xAA, 0x55, 0x72, 0x65, 0x73, 0x65, 0x74 };
            _logger.Info("Sending " + RESET_BIT_CONVERTER.ByteArrayToHexString());

            ExceptionHandler.ExecuteAndLogException(() =>
            {
                // Write catches its own exceptions, so the success message is logged only when
                // Send returned normally.
                if (Write(RESET_BIT_CONVERTER))
                {
                    _logger.Info("BitConverter reset command sent");
                }
            }, _logger);
        } // ResetBitConverterBox()

        /// <summary>
        /// Convert Byte Array to Hex String
        /// </summary>
        /// <param name="bytes">Byte Array for alphanumeric conversion</param>
        private static string ByteArrayToString(byte[] bytes)
        {
            // Each byte becomes two lowercase hex digits and a space, e.g. { 0x0A, 0xFF } gives
            // "0a ff " with a trailing space.
            var hex = new System.Text.StringBuilder(bytes.Length * 2);

            foreach (byte b in bytes)
            {
                hex.AppendFormat("{0:x2} ", b);
            } // foreach

            return hex.ToString();
        }

        /// <summary>
        /// Decodes received bytes as ASCII for the log; Encoding.ASCII writes bytes above 0x7F as
        /// '?'.
        /// </summary>
        private void HandleEventReceived(object sender, byte[] e)
        {
            // Convert the bytes received to just the ascii characters received
            string responseString = System.Text.Encoding.ASCII.GetString(e);
            _logger.Info("Just Received: " + responseString);
        }

        /// <summary>
        /// Only logs; the receiver is neither disposed nor cleared here, so IsConnected reflects
        /// what the receiver itself reports.
        /// </summary>
        private void HandleRemoteDisconnect(object sender, EventArgs e)
        {
            // Handle the connection to the device lost event
            _logger.Info("RFID socket has disconnected");
        }
    }
}
