using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

using ILogger = Taldarix.Common.Interfaces.ILogger;

namespace Taldarix.Common
{
	/// <summary>
	/// Threadsafe wrapper for serial port object methods and properties
	/// </summary>
	public class ThreadsafePort : ThreadsafeBase
	{
		private SerialPort _port;
		private readonly ILogger _logger = LoggerManager.GetLogger();
		private static int MAX_DISCARDS = 10;
		private static int _taskNumber = 0;

		/// <summary>
		/// Creates a default instance
		/// </summary>
		public ThreadsafePort()
		{
			_port = new SerialPort();
		}

		/// <summary>
		/// Creates an instance having the specified PortName
		/// </summary>
		public ThreadsafePort(string portName)
		{
			_port = new SerialPort(portName);
		}

		/// <summary>
		/// Returns names of available serial ports as an array of strings
		/// </summary>
		/// <returns></returns>
		public static string[] GetPortNames()
		{
			return SerialPort.GetPortNames();
		}

		/// <summary>
		/// Gets a value indicating the open or closed status of the SerialPort object.
		///	(Read Only)
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return ExecuteLocked("ThreadsafePort.IsOpen", () =>
					{
						return _port.IsOpen;
					}, false, 10000);
			}
		}

		/// <summary>
		/// Gets or sets the serial port to use (for example, COM1 or COM2).
		/// </summary>
		public string PortName
		{
			get
			{
				return ExecuteLocked("ThreadsafePort.PortName.Get", () =>
					{
						return _port.PortName;
					}, false, 10000);
			}

			set
			{
				ExecuteLocked("ThreadsafePort.PortName.Set", () =>
					{
						_port.PortName = value;
					}, false, 10000);
			}
		}

		/// <summary>
		/// Gets or sets the serial baud rate.
		/// </summary>
		public int BaudRate
		{
			get
			{
				return ExecuteLocked("ThreadsafePort.BaudRate.Get", () =>
					{
						return _port.BaudRate;
					}, false, 10000);
			}

			set
			{
				ExecuteLocked("ThreadsafePort.BaudRate.Set", () =>
					{
						_port.BaudRate = value;
					}, false, 10000);
			}
		}

		/// <summary>
		/// Gets or sets the parity-checking protocol.
		/// </summary>
		public Parity Parity
		{
			get
			{
				return ExecuteLocked("ThreadsafePort.Parity.Get", () =>
					{
						return _port.Parity;
					}, false, 10000);
			}

			set
			{
				ExecuteLocked("ThreadsafePort.Parity.Set", () =>
					{
						_port.Parity = value;
					}, false, 10000);
			}
		}

		/// <summary>
		/// Gets or sets the standard number of stopbits per byte.
		/// </summary>
		public StopBits StopBits
		{
			get
			{
				return ExecuteLocked("ThreadsafePort.StopBits.Get", () =>
					{
						return _port.StopBits;
					}, false, 10000);
			}

			set
			{
				ExecuteLocked("ThreadsafePort.StopBits.Set", () =>
					{
						_port.StopBits = value;
					}, false, 10000);
			}
		}

		/// <summary>
		/// Gets or sets the standard length of data bits per byte.
		/// </summary>
		public int DataBits
		{
			get
			{
				return ExecuteLocked("ThreadsafePort.DataBits.Get", () =>
					{
						return _port.DataBits;
					}, false, 10000);
			}

			set
			{
				ExecuteLocked("ThreadsafePort.DataBits.Set", () =>
					{
						_port.DataBits = value;
					}, false, 10000);
			}
		}

		/// <summary>
		/// Gets or sets the number of milliseconds before a time-out occurs when a read operation does not finish.
		/// </summary>
		public int ReadTimeout
		{
			get
			{
				return ExecuteLocked("ThreadsafePort.ReadTimeout.Get", () =>
					{
						return _port.ReadTimeout;
					}, false, 10000);
			}

			set
			{
				ExecuteLocked("ThreadsafePort.ReadTimeout.Set", () =>
					{
						_port.ReadTimeout = value;
					}, false, 10000);
			}
		}

		/// <summary>
		/// Gets or sets the number of milliseconds before a timeout occurs when a write operation does not finish.
		/// </summary>
		public int WriteTimeout
		{
			get
			{
				return ExecuteLocked("ThreadsafePort.WriteTimeout.Get", () =>
					{
						return _port.WriteTimeout;
					}, false, 10000);
			}

			set
			{
				ExecuteLocked("ThreadsafePort.WriteTimeout.Set", () =>
					{
						_port.WriteTimeout = value;
					}, false, 10000);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the Data Terminal Ready (DTR) signal is enabled during serial communication.
		/// </summary>
		public bool DtrEnable
		{
			get
			{
				return ExecuteLocked("ThreadsafePort.DtrEnable.Get", () =>
				{
					return _port.DtrEnable;
				}, true, 10000);
			}

			set
			{
				const int RETRIES = 3;
				_logger.Info(string.Format("DtrEnable => {0}", value));

				ExecuteLocked("ThreadsafePort.DtrEnable.Set", () =>
					{
						// A special case for DTR getting set is that it sometimes doesn't work!!
						// So we may need to set it a few times
						for (int i = 0; i < RETRIES; i++)
						{
							_port.DtrEnable = value;
							if (_port.DtrEnable == value)
								return;
							_logger.Warn(string.Format("DTR line did not change to {0}, retrying...", value));
						}
					}, true, 10000);

				if (_port.DtrEnable != value)
				{
					_logger.Error(string.Format("Repeated attempts to change DTR line to {0} failed.", value));
				}
			}
		}

		/// <summary>
		/// Gets the number of bytes of data in the receive buffer.
		/// </summary>
		public int BytesToRead
		{
			get
			{
				return ExecuteLocked("ThreadsafePort.BytesToRead.Get", () =>
					{
						return _port.BytesToRead;
					}, false, 10000);
			}
		}

		/// <summary>
		/// Gets the number of bytes of data in the send buffer.
		/// </summary>
		public int BytesToWrite
		{
			get
			{
				return ExecuteLocked("ThreadsafePort.BytesToWrite.Get", () =>
					{
						return _port.BytesToWrite;
					}, false, 10000);
			}
		}

		/// <summary>
		/// Opens a new serial port connection.
		/// </summary>
		public void Open()
		{
			ExecuteLocked("ThreadsafePort.Open", () =>
				{
					_port.Open();
				}, false, 10000);
		}

		/// <summary>
		/// Closes the port connection, sets the IsOpen property to false, and disposes of the internal Stream object.
		/// </summary>
		public void Close()
		{
			ExecuteLocked("ThreadsafePort.Close", () =>
				{
					_port.Close();
					PortManager.PortInUse[_port.PortName] = false;      // make sure it's recorded as closed
					_logger.Info(string.Format("{0} closed; PortManager.PortInUse[{1}]={2}", _port.PortName, _port.PortName, PortManager.PortInUse[_port.PortName]));
				}, false, 10000);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the SerialPort and optionally releases the managed resources
		/// </summary>
		public void Dispose()
		{
			ExecuteLocked("ThreadsafePort.Dispose", () =>
				{
					_port.Dispose();
				}, false, 10000);
		}

		/// <summary>
		/// Synchronously reads one byte from the SerialPort input buffer.
		/// </summary>
		/// <returns></returns>
		public byte ReadByte()
		{
			return ExecuteLocked("ThreadsafePort.ReadByte", () =>
			{
				return (byte)_port.ReadByte();
			}, false, 10000);
		}

		/// <summary>
		/// Asynchronously reads a number of bytes from the SerialPort input buffer and writes those
		/// bytes into a byte array at the specified offset.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public Task<int> ReadAsync(byte[] buffer, int offset, int count)
		{
			Task<int> bytesRead;

			try
			{
				bytesRead = ExecuteLocked("ThreadsafePort.ReadAsync", () =>
				{
					return _port.BaseStream.ReadAsync(buffer, offset, count);
				}, false, 10000);
			}
			catch (Exception ex)
			{
				_logger.Warn(string.Format("Exception thrown in ThreadsafePort.ReadAsync()"), ex);
				throw;
			}

			return bytesRead;
		}

		/// <summary>
		/// A convenience method which loops calling ReadAsync(), exiting when either we get a valid reply
		/// as verified by checkReplyIsComplete, or a timeout occurs.
		/// 
		/// Returns the number of bytes read so far when the reply is complete or the timeout occurs
		/// (including 0 if nothing has been received).
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="count"></param>
		/// <param name="checkReplyIsComplete"></param>
		/// <returns></returns>
		public async Task<int> ReadAsyncWithTimeout(byte[] buffer, int count, Func<byte[], bool> checkReplyIsComplete)
		{
			if (checkReplyIsComplete == null)
				throw new ArgumentNullException("checkReplyIsComplete", "Function to check for complete reply is required");

			int bufOffset = 0;
			int totalBytesRead = 0;
			int bytesLeftToRead = count;
			bool taskHasTimedOut = false;

			Task<int> readTask = Task.Run<int>(async () =>
			{
				try
				{
					while (true)
					{
						if (taskHasTimedOut)
						{
							_logger.Info("ReadAsyncWithTimeout: Task has timed out, exiting read loop...");
							break;
						}

						int bytesRead = await ReadAsync(buffer, bufOffset, bytesLeftToRead);
						totalBytesRead += bytesRead;

						byte[] readSoFar = new byte[totalBytesRead];
						Array.Copy(buffer, readSoFar, totalBytesRead);

						if (checkReplyIsComplete(readSoFar))
						{
							_logger.Info("Reply is complete: " + readSoFar.ByteArrayToHexString());
							break;
						}

						bufOffset += bytesRead;
						bytesLeftToRead -= bytesRead;
						if (bytesLeftToRead <= 0)
							break;
						if (bytesLeftToRead > 0)
						{
							string bytes = bytesRead == 1 ? "byte" : "bytes";
							_logger.Debug(string.Format("...read {0} {1}. Buffer contains {2}",
								bytesRead, bytes, readSoFar.ByteArrayToHexString()));
						}

					} // while (true)
				}	// try
				catch(Exception ex)
				{
					_logger.Warn(string.Format("Exception thrown in ReadAsyncWithTimeout"), ex);
				}

				return totalBytesRead;
			});

			_logger.Info(string.Format("Waiting for read response, or timeout delay of {0} milliseconds on {1}",
				ReadTimeout, _port.PortName));

			Task whichTaskCompleted = await Task.WhenAny(
				readTask,
				Task.Delay(ReadTimeout));

			bool ranOK = whichTaskCompleted == readTask;

			if (ranOK)
			{
				_logger.Info("readTask ran OK");
			}
			else
			{
				_logger.Info("readTask timed out");
				taskHasTimedOut = true;
				await readTask;
			}

			// Either way, we return a result so the caller can do something useful with it
			return totalBytesRead;
		}

		/// <summary>
		/// A convenience method which loops calling ReadAsync(), exiting when any of the following occur:
		///		1) Valid reply is read as verified by checkReplyIsComplete
		///		2) A timeout occurs
		///		3) A Cancellation is requested (via "token") by the caller
		///
		/// Returns the number of bytes read so far when the loop exits (including 0 if nothing
		/// usable has been received).
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="count"></param>
		/// <param name="checkReplyIsComplete"></param>
		/// <param name="token"></param>
		/// <returns>If an 'InvalidReply' is identified by 'checkReplyIsComplete', a Taldarix.Common.Exceptions.SonoLabRFIDException will
		///	be thrown after MAX_DISCARDS consecutive 'garbage' replies are received.  It is preferable to have the caller decide
		///	what to do in this event, (wipe the card, whether to try to write again with new data, etc. etc), hence since an exception
		///	is thrown, no value will be returned.
		///	</returns>
		public async Task<int> ReadAsyncWithTimeoutAndCancellation(byte[] buffer, int count, Func<byte[], ParseReplyResult> checkReplyIsComplete, CancellationToken token)
		{
			if (checkReplyIsComplete == null)
				throw new ArgumentNullException("checkReplyIsComplete", "Function to check for well-formed reply is required");

			int numDiscards = 0;
			int bufOffset = 0;
			int totalBytesRead = 0;
			int bytesLeftToRead = count;
			bool taskHasTimedOut = false;
			ParseReplyResult parseResult = ParseReplyResult.Undetermined;

			Task<int> readTask = Task.Run<int>(async () =>
			{
				_taskNumber = _taskNumber == int.MaxValue ? 1 : _taskNumber + 1;
				_logger.Info(string.Format("Started ReadAsyncWithTimeoutAndCancellation Task [{0}]",
					_taskNumber));
				try
				{
					while (true)
					{
						if (taskHasTimedOut)
						{
							_logger.Info("ReadAsyncWithTimeout: Task has timed out, exiting read loop...");
							break;
						}

						_logger.Debug(string.Format("Calling ReadAsync at bufOffset={0}", bufOffset));
						int bytesRead = await ReadAsync(buffer, bufOffset, bytesLeftToRead);
						totalBytesRead += bytesRead;

						_logger.Debug(string.Format("ReadAsync read {0} bytes, buffer now contains {1}", 
							bytesRead, buffer.ByteArrayToHexString(true, totalBytesRead)));

						byte[] readSoFar = new byte[totalBytesRead];

						if (totalBytesRead >= count)
						{
							// we've got as many bytes as we asked for without a complete reply
							_logger.Info(string.Format(
								"Abandoning attempt to read from {0}; {1} garbage bytes have been received",
								PortName, totalBytesRead));
							break;
						}

						Array.Copy(buffer, readSoFar, totalBytesRead);

						if (token.IsCancellationRequested)
						{
							_logger.Info("ReadAsyncWithTimeout: Task has been cancelled, exiting read loop and emptying input buffer. Buffer read = " + readSoFar.ByteArrayToHexString());
							break;
						}

						string bytes = bytesRead == 1 ? "byte" : "bytes";

						parseResult = checkReplyIsComplete(readSoFar);			// returns reason if invalid reply

						string replyStatus;
						if (parseResult == ParseReplyResult.WellFormedReply)
							replyStatus = "complete";
						else if (parseResult == ParseReplyResult.DiscardAllBytesRead)
							replyStatus = "being discarded";
						else
							replyStatus = "incomplete";

						_logger.Info(string.Format("ReadAsyncWithTimeout: ...read {0} {1}, reply {2}. Buffer contains {3}",
							bytesRead, bytes, replyStatus, readSoFar.ByteArrayToHexString()));

						if (parseResult == ParseReplyResult.WellFormedReply)
						{
							// Exit the loop here, having got a good reply back from the handheld
							break;
						}
						else if (parseResult == ParseReplyResult.DiscardAllBytesRead || parseResult == ParseReplyResult.InvalidReply)
						{
							// we got *something* back, but it wasn't valid, so it's not a timeout

							++numDiscards;
							if (numDiscards >= MAX_DISCARDS)
							{
								// too many consecutive replies that were not well-formed
								_logger.Info(string.Format(
									"Abandoning attempt to read from {0}; garbage bytes received {1} consecutive times",
									PortName, MAX_DISCARDS));

								totalBytesRead = 0;
								break;
							}

							// start again at the beginning of the buffer
							totalBytesRead = 0;
							bufOffset = 0;
							bytesLeftToRead = count;
						}
						else if (parseResult == ParseReplyResult.ReplyPartiallyReceived)
						{
							// advance pointers to the end of the total bytes sent so far
							bufOffset += bytesRead;
							bytesLeftToRead -= bytesRead;
						}
					} // while (true)
				}
				catch (System.IO.IOException ioex) when (ioex.HResult == unchecked((int)0x800703E3)) // ERROR_OPERATION_ABORTED
				{
					_logger.Warn("Time out with no response from port " + _port.PortName);
				}
				catch (Exception ex)
				{
					_logger.Warn(string.Format("Exception thrown in ReadAsyncWithTimeoutAndCancellation"), ex);
				}

				string bytesText = totalBytesRead == 1 ? "byte" : "bytes";
				string msg = string.Format("ReadAsyncWithTimeout Task finishing, returning {0} {1}",
					totalBytesRead, bytesText);

				if (totalBytesRead == 0)
				{
					_logger.Warn(msg);
				}
				else
				{
					_logger.Debug(string.Format("ReadAsyncWithTimeout Task finishing, returning {0} {1}",
						totalBytesRead, bytesText));
				}

				_logger.Info(string.Format("Finished ReadAsyncWithTimeoutAndCancellation Task [{0}]",
					_taskNumber));

				return totalBytesRead;
			});

			_logger.Debug(string.Format("Waiting for up to {0} milliseconds for read response on {1}",
				ReadTimeout, _port.PortName));

			Task whichTaskCompleted = await Task.WhenAny(
				readTask,
				Task.Delay(ReadTimeout));

			bool ranOK = whichTaskCompleted == readTask;

			if (!ranOK)
			{
				taskHasTimedOut = true;
				await readTask;
			}

			if (parseResult == ParseReplyResult.InvalidReply && numDiscards >= MAX_DISCARDS)
			{
				// We'll only get here if invalid data came back from the device
				throw new SonoLabRFIDException("Reply received on " + PortName + " does not appear to be from a handheld device",
					SonoLabRFIDException.RFIDErrorType.InvalidData);
			}

			// Either way, we return a result so the caller can do something useful with it
			return totalBytesRead;
		}

		/// <summary>
		/// Synchronously reads a number of bytes from the SerialPort input buffer and writes those bytes into a byte array at the specified offset.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public int Read(byte[] buffer, int offset, int count)
		{
			return ExecuteLocked("ThreadsafePort.Read", () =>
				{
					return _port.Read(buffer, offset, count);
				}, false, 10000);
		}

		/// <summary>
		/// Synchronously writes the specified number of bytes to the serial port using the data from a buffer.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		public void Write(byte[] buffer, int offset, int count)
		{
			ExecuteLocked("ThreadsafePort.Write", () =>
				{
					_port.Write(buffer, offset, count);
				}, false, 10000);
		}
		
		/// <summary>
		/// Discards data from the serial driver's receive buffer.
		/// </summary>
		public void DiscardInBuffer()
		{
			ExecuteLocked("ThreadsafePort.DiscardInBuffer", () =>
				{
					_port.DiscardInBuffer();
				}, false, 10000);
		}

		/// <summary>
		/// Discards data from the serial driver's transmit buffer.
		/// </summary>
		public void DiscardOutBuffer()
		{
			ExecuteLocked("ThreadsafePort.DiscardOutBuffer", () =>
			{
				_port.DiscardOutBuffer();
			}, false, 10000);
		}
	}
}
