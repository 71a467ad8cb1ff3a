/*
 * Plain stand-in for the Galil board's communication library (the board is a device and its
 * library is not to be had). It sends command text over TCP to InstrumentConfiguration.Motion_IP_Address
 * ("host" or "host:port"; port 23, the board's command port, when none is given) and returns the board's
 * reply: the data lines before the ':' that ends each command, or an exception when the board answers '?'
 * (the error text comes from the board's TC1 command). Only the members the motion controller calls do
 * work; the data record is read through the board's text commands (RP, TP, TV, SC, TS).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.MotionController
{
    public class MotionCommunicator : IMotionCommunicator
    {
        private const int DEFAULT_PORT = 23;
        private static readonly ILogger _motionLogger = LoggerManager.GetLogger("MotionLog");

        private readonly object _lock = new object();
        private readonly StringBuilder _unsolicited = new StringBuilder();
        private TcpClient _client;
        private NetworkStream _stream;
        private string _address;
        private int _timeoutMs = 5000;

        /// <summary>
        /// The board's data record: per axis the fields the motion controller reads (GDataRecord2103ExtensionMethods).
        /// Positions in microsteps, motor positions in encoder counts, velocities in 1/64 counts per second.
        /// </summary>
        public struct GDataRecord2103 : IGDataRecord
        {
            public ushort axis_a_status, axis_b_status, axis_c_status, axis_d_status, axis_e_status, axis_f_status, axis_g_status, axis_h_status;
            public byte axis_a_switches, axis_b_switches, axis_c_switches, axis_d_switches, axis_e_switches, axis_f_switches, axis_g_switches, axis_h_switches;
            public byte axis_a_stop_code, axis_b_stop_code, axis_c_stop_code, axis_d_stop_code, axis_e_stop_code, axis_f_stop_code, axis_g_stop_code, axis_h_stop_code;
            public int axis_a_reference_position, axis_b_reference_position, axis_c_reference_position, axis_d_reference_position, axis_e_reference_position, axis_f_reference_position, axis_g_reference_position, axis_h_reference_position;
            public int axis_a_motor_position, axis_b_motor_position, axis_c_motor_position, axis_d_motor_position, axis_e_motor_position, axis_f_motor_position, axis_g_motor_position, axis_h_motor_position;
            public int axis_a_velocity, axis_b_velocity, axis_c_velocity, axis_d_velocity, axis_e_velocity, axis_f_velocity, axis_g_velocity, axis_h_velocity;

            /// <summary>
            /// Sets one axis' fields (axis 0 is A).
            /// </summary>
            public void SetAxis(int axis, ushort status, byte switches, byte stopCode, int referencePosition, int motorPosition, int velocity)
            {
                switch (axis)
                {
                    case 0: axis_a_status = status; axis_a_switches = switches; axis_a_stop_code = stopCode; axis_a_reference_position = referencePosition; axis_a_motor_position = motorPosition; axis_a_velocity = velocity; break;
                    case 1: axis_b_status = status; axis_b_switches = switches; axis_b_stop_code = stopCode; axis_b_reference_position = referencePosition; axis_b_motor_position = motorPosition; axis_b_velocity = velocity; break;
                    case 2: axis_c_status = status; axis_c_switches = switches; axis_c_stop_code = stopCode; axis_c_reference_position = referencePosition; axis_c_motor_position = motorPosition; axis_c_velocity = velocity; break;
                    case 3: axis_d_status = status; axis_d_switches = switches; axis_d_stop_code = stopCode; axis_d_reference_position = referencePosition; axis_d_motor_position = motorPosition; axis_d_velocity = velocity; break;
                    case 4: axis_e_status = status; axis_e_switches = switches; axis_e_stop_code = stopCode; axis_e_reference_position = referencePosition; axis_e_motor_position = motorPosition; axis_e_velocity = velocity; break;
                    case 5: axis_f_status = status; axis_f_switches = switches; axis_f_stop_code = stopCode; axis_f_reference_position = referencePosition; axis_f_motor_position = motorPosition; axis_f_velocity = velocity; break;
                    case 6: axis_g_status = status; axis_g_switches = switches; axis_g_stop_code = stopCode; axis_g_reference_position = referencePosition; axis_g_motor_position = motorPosition; axis_g_velocity = velocity; break;
                    case 7: axis_h_status = status; axis_h_switches = switches; axis_h_stop_code = stopCode; axis_h_reference_position = referencePosition; axis_h_motor_position = motorPosition; axis_h_velocity = velocity; break;
                }
            }
        }

        public string LastCommandErrorDetails { get; private set; } = string.Empty;

        public Func<bool> TryReconnectAfterTimeout { get; set; }

        public Action ReinitializeVariables { get; set; }

        public void GOpen(string address)
        {
            lock (_lock)
            {
                GClose();
                string host = address.Split(' ')[0];
                int port = DEFAULT_PORT;
                int colon = host.LastIndexOf(':');
                if (colon > 0)
                {
                    port = int.Parse(host.Substring(colon + 1), CultureInfo.InvariantCulture);
                    host = host.Substring(0, colon);
                }
                try
                {
                    _client = new TcpClient { NoDelay = true };
                    if (!_client.ConnectAsync(host, port).Wait(_timeoutMs))
                    {
                        throw new TimeoutException($"No answer from {host}:{port} within {_timeoutMs} ms");
                    }
                    _stream = _client.GetStream();
                    _stream.ReadTimeout = _timeoutMs;
                    _address = address;
                }
                catch (Exception ex)
                {
                    GClose();
                    throw new SonoLabMotionException($"Failed to connect to the motion controller at {address}: {ex.GetBaseException().Message}",
                        MotionErrorType.FailedToConnect, CommError.ConnectionError);
                }
            }
        }

        public void GClose()
        {
            lock (_lock)
            {
                _stream?.Dispose();
                _client?.Dispose();
                _stream = null;
                _client = null;
            }
        }

        public void GTimeout(short timeout_ms)
        {
            _timeoutMs = timeout_ms;
            if (_stream != null) _stream.ReadTimeout = timeout_ms;
        }

        public string SendCommand(string command, bool dontReconnectIfTimeOut = false)
        {
            lock (_lock)
            {
                try
                {
                    return Exchange(command);
                }
                catch (SonoLabMotionException ex) when (ex.MotionCommError == CommError.Timeout && !dontReconnectIfTimeOut
                                                        && TryReconnectAfterTimeout != null && TryReconnectAfterTimeout())
                {
                    _motionLogger.Warn($"Reconnected after a timeout on '{command}', sending it again");
                    ReinitializeVariables?.Invoke();
                    return Exchange(command);
                }
            }
        }

        public string GMessage()
        {
            lock (_lock)
            {
                DrainUnsolicited();
                string text = _unsolicited.ToString();
                _unsolicited.Clear();
                return text;
            }
        }

        public T GRecord<T>(bool async) where T : struct, IGDataRecord
        {
            if (typeof(T) != typeof(GDataRecord2103)) throw new NotSupportedException($"Data record {typeof(T).Name} is not supported");
            var record = new GDataRecord2103();
            lock (_lock)
            {
                List<double> reference = ParseValues(SendCommand("RP"));
                List<double> motor = ParseValues(SendCommand("TP"));
                List<double> velocity = ParseValues(SendCommand("TV"));
                List<double> stopCodes = ParseValues(SendCommand("SC"));
                List<double> switches = ParseValues(SendCommand("TS"));
                for (int axis = 0; axis < reference.Count; axis++)
                {
                    // TS: bit 7 axis in motion, bit 5 motor off, bits 1-3 home and limit switches
                    int ts = (int)ValueAt(switches, axis);
                    ushort status = (ushort)(((ts & 0x80) != 0 ? (int)DataRecordAxisStatus.MoveInProgress : 0) | ((ts & 0x20) != 0 ? (int)DataRecordAxisStatus.MotorOff : 0));
                    record.SetAxis(axis, status, (byte)(ts & 0x0E), (byte)ValueAt(stopCodes, axis), (int)reference[axis],
                                   (int)ValueAt(motor, axis), (int)(ValueAt(velocity, axis) * 64));
                }
            }
            return (T)(object)record;
        }

        public void GProgramDownloadFile(string file_path, string preprocessor = "")
        {
            GProgramDownload(File.ReadAllText(file_path), preprocessor);
        }

        public void GProgramDownload(string program, string preprocessor = "")
        {
            string lines = string.Join("\r", program.Replace("\r\n", "\n").Split('\n').Where(l => l.Trim().Length > 0));
            lock (_lock)
            {
                Write("DL\r" + lines + "\r\\");
                ReadReply("DL", 1);
            }
        }

        public string[] GAddresses() => throw new NotSupportedException();
        public void GArrayDownload(string array_name, ref List<double> data, short first = -1, short last = -1) => throw new NotSupportedException();
        public void GArrayDownloadFile(string Path) => throw new NotSupportedException();
        public List<double> GArrayUpload(string array_name, short first = -1, short last = -1) => throw new NotSupportedException();
        public void GArrayUploadFile(string path, string names) => throw new NotSupportedException();
        public void GAssign(string ip, string mac) => throw new NotSupportedException();
        public void GFirmwareDownload(string filepath) => throw new NotSupportedException();
        public string GInfo() => _address;
        public byte GInterrupt() => throw new NotSupportedException();
        public string[] GIpRequests() => throw new NotSupportedException();
        public void GMotionComplete(string axes) => throw new NotSupportedException();
        public string GProgramUpload() => throw new NotSupportedException();
        public void GProgramUploadFile(string file_path) => throw new NotSupportedException();
        public byte[] GRead() => throw new NotSupportedException();
        public void GRecordRate(double period_ms) => throw new NotSupportedException();
        public string GVersion() => throw new NotSupportedException();
        public void GWrite(string buffer) => throw new NotSupportedException();

        /// <summary>
        /// Values of a reply such as "1000, -20, 0" (one per axis).
        /// </summary>
        public static List<double> ParseValues(string reply)
        {
            return reply.Split(new[] { ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(v => double.Parse(v.Trim(), CultureInfo.InvariantCulture)).ToList();
        }

        private static double ValueAt(List<double> values, int index) => index < values.Count ? values[index] : 0;

        private string Exchange(string command)
        {
            if (_stream == null)
            {
                throw new SonoLabMotionException("Motion controller is not connected", MotionErrorType.FailedToConnect, CommError.ConnectionError);
            }
            DrainUnsolicited();
            Write(command + "\r");
            int commands = Math.Max(1, command.Split(';').Count(c => c.Trim().Length > 0));
            string reply = ReadReply(command, commands);
            LastCommandErrorDetails = string.Empty;
            return reply;
        }

        private string ReadReply(string command, int commands)
        {
            var data = new StringBuilder();
            bool atLineStart = true;
            int terminators = 0;
            while (terminators < commands)
            {
                int b;
                try
                {
                    b = _stream.ReadByte();
                }
                catch (IOException)
                {
                    LastCommandErrorDetails = $"No reply to '{command}' within {_timeoutMs} ms";
                    throw new SonoLabMotionException(LastCommandErrorDetails, MotionErrorType.CommandFailure, CommError.Timeout) { Data = { [nameof(TC0ResultCode)] = TC0ResultCode.SerialPortTimeout } };
                }
                if (b < 0)
                {
                    GClose();
                    throw new SonoLabMotionException($"The motion controller closed the connection during '{command}'", MotionErrorType.FailedToConnect, CommError.ConnectionError);
                }
                char c = (char)b;
                if (atLineStart && c == '?')
                {
                    ReportError(command);
                }
                if (atLineStart && c == ':')
                {
                    terminators++;
                    continue;
                }
                data.Append(c);
                atLineStart = c == '\n';
            }
            return data.ToString().Trim();
        }

        private void ReportError(string command)
        {
            TC0ResultCode code = TC0ResultCode.UnrecognizedCommand;
            string text = "unknown error";
            if (command != "TC1")
            {
                text = Exchange("TC1");
                if (int.TryParse(text.Split(' ')[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int number)) code = (TC0ResultCode)number;
            }
            LastCommandErrorDetails = $"'{command}' failed: {text}";
            _motionLogger.Warn(LastCommandErrorDetails);
            throw new SonoLabMotionException(LastCommandErrorDetails, MotionErrorType.CommandFailure, CommError.CommandError) { Data = { [nameof(TC0ResultCode)] = code } };
        }

        private void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            _stream.Write(bytes, 0, bytes.Length);
        }

        private void DrainUnsolicited()
        {
            while (_stream != null && _client.Available > 0)
            {
                var buffer = new byte[_client.Available];
                int read = _stream.Read(buffer, 0, buffer.Length);
                _unsolicited.Append(Encoding.ASCII.GetString(buffer, 0, read));
            }
        }
    }
}
