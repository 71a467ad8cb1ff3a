/*
 * Collects log messages from every instance into one static list, each tagged with the name its
 * logger was created with, and can also append each message to a text file. Each level method
 * checks its own enable flag before handing the message to Log. Log converts the message to text
 * and, under one static lock, writes the file line and adds the list entry. Clear empties the list
 * under that same lock.
 */
using System;
using System.Diagnostics;
using System.IO;
using Taldarix.Common.Interfaces;
using System.Collections.Generic;

namespace Taldarix.Common
{
	public class InMemoryLogger : ILogger
	{
		/// <summary>
		/// Static, so one lock serializes file appends and list changes for every instance, not
		/// just this one.
		/// </summary>
		private static object _lockObject = new object();
		private string _callingTypeName;

		/// <summary>
		/// Shared by all instances; entries accumulate until Clear runs.
		/// </summary>
		public static List<LogEntry> LogEntries { get; private set; } = new List<LogEntry>();

		/// <summary>
		/// Debug starts disabled while every other level starts enabled.
		/// </summary>
		public bool IsDebugEnabled { get; set; } = false;
		public bool IsWriteLineEnabled { get; set; } = true;
		public bool IsErrorEnabled { get; set; } = true;
		public bool IsFatalEnabled { get; set; } = true;
		public bool IsInfoEnabled { get; set; } = true;
		public bool IsWarnEnabled { get; set; } = true;

		public InMemoryLogger(string callingTypeName)
		{
			_callingTypeName = callingTypeName;
		}

		public static void Clear()
		{
			lock(_lockObject)
			{
				LogEntries.Clear();
			}
		}

		public class LogEntry
		{
			public LogAction LogAction { get; internal set; }
			public string Message { get; internal set; }
			public Exception Exception { get; internal set; }
			public string CallingTypeName { get; internal set; }
		}

		public void Debug(object message)
		{
			Debug(message, null);
		}

		public void Debug(object message, Exception ex)
		{
			if (IsDebugEnabled)
			{
				Log(LogAction.Debug, message);
			}
		}

		public void DebugFormat(string format, params object[] args)
		{
			// The string is formatted before Debug checks IsDebugEnabled, so a malformed format
			// throws FormatException even when debug output is off.
			Debug(string.Format(format, args));
		}

		public void Error(object message)
		{
			Error(message, null);
		}
		public void Error(object message, Exception ex)
		{
			if (IsErrorEnabled)
			{
				Log(LogAction.Error, message);
			}
		}

		public void ErrorFormat(string format, params object[] args)
		{
			Error(string.Format(format, args));
		}

		public void Fatal(object message)
		{
			Fatal(message, null);
		}

		public void Fatal(object message, Exception ex)
		{
			if (IsFatalEnabled)
			{
				Log(LogAction.Fatal, message);
			}
		}

		public void FatalFormat(string format, params object[] args)
		{
			Fatal(string.Format(format, args));
		}

		public void Info(object message)
		{
			Info(message, null);
		}

		public void Info(object message, Exception ex)
		{
			if (IsInfoEnabled)
			{
				Log(LogAction.Info, message);
			}
		}

		public void InfoFormat(string format, params object[] args)
		{
			Info(string.Format(format, args));
		}

		public void Log(LogAction logAction, object message, Exception ex = null, bool ignored = false)
		{
			if (!_isOpen)
				throw new Exception("Cannot write to a closed log");

			// Converted before the lock is taken; a null message throws NullReferenceException
			// here, and nothing is written or stored.
			string messageString = message.ToString();
			lock (_lockObject)
			{
				// This flag controls only the file copy; the in-memory entry below is added either
				// way.
				if (IsWriteLineEnabled)
				{
					string dir = Standards.Instance.SonoLab10LogsDirectory;
					string logFilePath = Path.Combine(dir, $"Automated-Test-Log.txt");
					// The file is opened for append (created if absent) and closed again on every
					// call, inside the lock, so writers never share it.
					using (StreamWriter w = File.AppendText(logFilePath))
					{
						w.WriteLine($"[{DateTime.Now.ToLongDateTimeString()}] {logAction}: {messageString} \n");
					}
				}

				LogEntries.Add(new LogEntry() { CallingTypeName = _callingTypeName, LogAction = logAction, Message = messageString, Exception = ex });
			}
		}

		public void Warn(object message)
		{
			Warn(message, null);
		}

		public void Warn(object message, Exception ex)
		{
			if (IsWarnEnabled)
			{
				Log(LogAction.Warn, message);
			}
		}

		public void WarnFormat(string format, params object[] args)
		{
			Warn(string.Format(format, args));
		}
		private bool _isOpen = true;
	}
}
