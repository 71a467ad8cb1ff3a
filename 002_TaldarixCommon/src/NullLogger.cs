/*
 * Implements ILogger by discarding everything: each level flag reports false and each logging
 * method returns at once, so callers can be given a logger that produces no output.
 */
using System;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
	public class NullLogger : ILogger
	{
		public bool IsDebugEnabled
		{
			get => false;
		}

		public bool IsErrorEnabled
		{
			get => false;
		}

		public bool IsFatalEnabled
		{
			get => false;
		}

		public bool IsInfoEnabled
		{
			get => false;
		}

		public bool IsWarnEnabled
		{
			get => false;
		}

		public bool IsWriteLineEnabled
		{
			get => false;
			// The setter ignores its value, so IsWriteLineEnabled stays false.
			set { }
		}

		public void Debug(object message)
		{
        }

		public void Debug(object message, Exception ex)
		{
        }

		/// <summary>
		/// Format and args are never used, so unlike the in-memory logger a malformed format string
		/// raises no exception here.
		/// </summary>
		public void DebugFormat(string format, params object[] args)
		{
        }

		public void Error(object message)
		{
        }

		public void Error(object message, Exception ex)
		{
        }

		public void ErrorFormat(string format, params object[] args)
		{
        }

		public void Fatal(object message)
		{
        }

		public void Fatal(object message, Exception ex)
		{
        }

		public void FatalFormat(string format, params object[] args)
		{
        }

		public void Info(object message)
		{
        }

		public void Info(object message, Exception ex)
		{
        }

		public void InfoFormat(string format, params object[] args)
		{
        }

		/// <summary>
		/// Ignores all arguments, so a null message is accepted without error.
		/// </summary>
		public void Log(LogAction logAction, object message, Exception ex = null, bool logStackTrace = false)
		{
        }

		public void Warn(object message)
		{
        }

		public void Warn(object message, Exception ex)
		{
        }

		public void WarnFormat(string format, params object[] args)
		{
        }
	}
}
