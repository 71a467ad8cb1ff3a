using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Scripting.Core;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;

namespace Taldarix.Scripting
{
	/// <summary>
	/// This class provides methods to make asynchronous calls to write a log to a log file
	/// </summary>
	public class ScriptLogger
	{
		private const int RETRYER_MAX_NUMBER_OF_ATTEMPTS = 8;
		private static readonly Common.Interfaces.ILogger _logger;

		/// <summary>
		/// Instance of singelton object of this class
		/// </summary>
		public static ScriptLogger Instance;

		private static BlockingCollection<Action> _actions;

		/// <summary>
		/// Initializes static fields of the class
		/// </summary>
		static ScriptLogger()
		{
			_logger = LoggerManager.GetLogger();
			Instance = new ScriptLogger();
			_actions = new BlockingCollection<Action>(new ConcurrentQueue<Action>());
			Task.Run(() =>
			{
				foreach (var a in _actions.GetConsumingEnumerable())
				{
					ExceptionHandler.ExecuteAndLogException(() => { a.Invoke(); }, _logger);
				}
			});
		}

		/// <summary>
		/// Path of the current log file
		/// </summary>
		public string LogFilePath
		{
			get;
			private set;
		}

		int RETRYER_WAIT_TIME = 100;
		double RETRYER_WAIT_TIME_INCREASE_FACTOR = 2;

		/// <summary>
		/// Private default constructor to ensure singleton
		/// </summary>
		private ScriptLogger()
		{
		}

		/// <summary>
		/// Creates a new log file using the provided script file name
		/// </summary>
		/// <param name="scriptFilePath">Script file name</param>
		public void CreateFile(string scriptFilePath)
		{
			var fileName = String.Format("{0}_{1:MM_dd_yyyy-hh-mm-ss}.log", Path.GetFileName(scriptFilePath), DateTime.Now);
			var logsDir = InstrumentConfiguration.IsClusterInstrument ? $"{Standards.Instance.SonoLab10LogsDirectory}\\{InstrumentConfiguration.ClusterInstrumentName}" : Standards.Instance.SonoLab10LogsDirectory;
			LogFilePath = Path.Combine(logsDir, fileName);
			_actions.Add(() =>
			{
				Retryer.DoWithRetries("ScriptLogger.CreateFile", () =>
				{
					using (File.CreateText(LogFilePath))
					{
					}
				}, RETRYER_MAX_NUMBER_OF_ATTEMPTS, RETRYER_WAIT_TIME, RETRYER_WAIT_TIME_INCREASE_FACTOR);
			});
		}

		/// <summary>
		/// Writes the specified text as a new log line
		/// </summary>
		/// <param name="text">Text to log</param>
		public void WriteLine(string text)
		{
			ScriptExecutor.ThrowIfAborted(20);
			text = text ?? "";
			if (!String.IsNullOrEmpty(text))
			{
				text = text + ", Time: " + DateTime.Now.ToLongDateTimeString();
			}
			var logFilePath = LogFilePath;
			_actions.Add(() =>
			{
				Retryer.DoWithRetries("ScriptLogger.WriteLine", () =>
				{
					using (StreamWriter w = File.AppendText(logFilePath))
					{
						w.WriteLine(text);
					}
				}, RETRYER_MAX_NUMBER_OF_ATTEMPTS, RETRYER_WAIT_TIME, RETRYER_WAIT_TIME_INCREASE_FACTOR);
			});
		}

		/// <summary>
		/// Writes the specified text to current log line
		/// </summary>
		/// <param name="text">Text to log</param>
		public void Write(string text)
		{
			ScriptExecutor.ThrowIfAborted(20);
			var logFilePath = LogFilePath;
			_actions.Add(() =>
			{
				Retryer.DoWithRetries("ScriptLogger.Write", () =>
				{
					using (StreamWriter w = File.AppendText(logFilePath))
					{
						w.Write(text);
					}
				}, RETRYER_MAX_NUMBER_OF_ATTEMPTS, RETRYER_WAIT_TIME, RETRYER_WAIT_TIME_INCREASE_FACTOR);
			});
		}
	}
}
