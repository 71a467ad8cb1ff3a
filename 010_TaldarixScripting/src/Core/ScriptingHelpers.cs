/*
 * Exposes utilities to running scripts: logging, message boxes, delays, waits on instrument
 * method, water-adjust and move operations, configuration access and folder paths. Most methods
 * first call ScriptExecutor.ThrowIfAborted, so an aborted script stops at its next helper call;
 * the configuration accessors and property getters do not check. The three wait methods hand the
 * constructor's commands object a callback that repeats the abort check and prints progress dots,
 * and they clear WriteRequestsToLog while waiting.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;

namespace Taldarix.Scripting.Core
{
	public class ScriptingHelpers
	{
		private ICommandsObject _commandsObject;

		/// <summary>
		/// Cleared by the wait methods while they wait and restored afterwards; off by default.
		/// </summary>
		public bool WriteRequestsToLog { get; set; } = false;

		/// <summary>
		/// These properties mirror InstrumentLocation values so they can be read from a helpers
		/// instance.
		/// </summary>
		public InstrumentLocation InstrumentLocation_Load { get; } = InstrumentLocation.Load;

		public InstrumentLocation InstrumentLocation_Service { get; } = InstrumentLocation.Service;

		public InstrumentLocation InstrumentLocation_Center { get; } = InstrumentLocation.Center;

		public InstrumentLocation InstrumentLocation_RFIDScan { get; } = InstrumentLocation.RFIDScan;

		public InstrumentLocation InstrumentLocation_WaterAdjust { get; } = InstrumentLocation.WaterAdjust;

		public InstrumentLocation InstrumentLocation_Start { get; } = InstrumentLocation.Start;

		/// <summary>
		/// The commands object is used only by the wait methods.
		/// </summary>
		public ScriptingHelpers(ICommandsObject commandsObject)
		{
			_commandsObject = commandsObject;
		}

		private static readonly ILogger _logger = LoggerManager.GetLogger();

		public void LogInfo(string text)
		{
			ScriptExecutor.ThrowIfAborted();
			_logger.Info(text);
		}

		public void LogWarn(string text)
		{
			ScriptExecutor.ThrowIfAborted();
			_logger.Warn(text);
		}

		public void LogError(string text)
		{
			ScriptExecutor.ThrowIfAborted();
			_logger.Error(text);
		}

		public string GetScriptDirectory()
		{
			ScriptExecutor.ThrowIfAborted();
			return FileManager.ScriptsDir;
		}

		public string Replace(string origString, string find, string replacement)
		{
			ScriptExecutor.ThrowIfAborted();
			return origString.Replace(find, replacement);
		}

		/// <summary>
		/// Reads up to two digits just before the last "mm": for "probe 25mm" the '2' gives tens 20
		/// and the '5' gives 5, returning 25. With "125mm" only "25" is read, and with no "mm"
		/// LastIndexOf returns -1, so the result is 0.
		/// </summary>
		public int GetMM(string str)
		{
			ScriptExecutor.ThrowIfAborted();
			int mmIndex = str.LastIndexOf("mm");
			int tens = 0;
			if (mmIndex >= 2 && (str[mmIndex - 2] >= '0') && (str[mmIndex - 2] <= '9'))
			{
				// Subtracting 48, the code of '0', turns the digit character into its value.
				tens = (str[mmIndex - 2] - 48) * 10;
			}
			return (mmIndex >= 1) ? tens + (str[mmIndex - 1] - 48) : tens;
		}

		public MessageBoxResult ShowMessageBox(string text, string caption = "", bool YesNo = false)
		{
			ScriptExecutor.ThrowIfAborted();
			// YesNo switches the buttons from OK alone to Yes and No.
			return StaticDialogBoxManager.ShowMessage(text, caption, YesNo ? MessageBoxButton.YesNo : MessageBoxButton.OK, MessageBoxImage.None, 0, MessageBoxResult.OK, null, null, null);
		}

		/// <summary>
		/// Sleeps in 100 ms steps and checks for an abort after each one, so the delay can overrun
		/// by up to one step. Zero or negative values return at once without an abort check.
		/// </summary>
		public void Delay(int milliseconds)
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			while (stopwatch.ElapsedMilliseconds < milliseconds)
			{
				Thread.Sleep(100);
				ScriptExecutor.ThrowIfAborted();
			}
		}

		public void WaitUntilMethodIsDone(bool writeToLog = true, bool returnIfPaused = false)
		{
			ScriptExecutor.ThrowIfAborted();
			_logger.Info($"WaitUntilMethodIsDone started, returnIfPaused={returnIfPaused}");
			if (writeToLog)
			{
				ScriptLogger.Instance.WriteLine("Wait while method is running");
			}
			// The previous flag value is restored in finally, so an abort thrown from the callback
			// still leaves the flag as the script set it.
			bool writeRequestsToLog = WriteRequestsToLog;
			WriteRequestsToLog = false;
			Reply reply;
			try
			{
				// The commands object runs this callback while waiting, and that is where an abort
				// can interrupt the wait.
				reply = _commandsObject.WaitUntilMethodIsDone(delegate
				{
					ScriptExecutor.ThrowIfAborted();
					if (writeToLog)
					{
						ScriptLogger.Instance.Write(".");
					}
				}, returnIfPaused);
			}
			finally
			{
				WriteRequestsToLog = writeRequestsToLog;
			}
			if (writeToLog)
			{
				ScriptLogger.Instance.WriteLine("\n. MethodState: " + reply.DeviceStatus.MethodStateText);
			}
			_logger.Info($"WaitUntilMethodIsDone completed. MethodState={reply?.DeviceStatus.MethodState}");
		}

		public void WaitUntilMethodIsDoneOrPaused(bool writeToLog = true)
		{
			// Same wait, but asks the commands object to also return once the method is paused.
			WaitUntilMethodIsDone(writeToLog, returnIfPaused: true);
		}

		public void WaitUntilWaterAdjustIsDone(bool writeToLog = true)
		{
			ScriptExecutor.ThrowIfAborted();
			_logger.Info("WaitUntilWaterAdjustIsDone started");
			if (writeToLog)
			{
				ScriptLogger.Instance.WriteLine("Wait while water level is being adjusted");
			}
			bool writeRequestsToLog = WriteRequestsToLog;
			WriteRequestsToLog = false;
			Reply reply;
			try
			{
				reply = _commandsObject.WaitUntilWaterAdjustIsDone(delegate
				{
					ScriptExecutor.ThrowIfAborted();
					if (writeToLog)
					{
						ScriptLogger.Instance.Write(".");
					}
				});
			}
			finally
			{
				WriteRequestsToLog = writeRequestsToLog;
			}
			if (writeToLog)
			{
				ScriptLogger.Instance.WriteLine("\n. WaterState: " + reply.DeviceStatus.WaterStateText);
			}
			_logger.Info($"WaitUntilWaterAdjustIsDone completed");
		}

		public void WaitUntilMoveIsDone(bool writeToLog = true)
		{
			ScriptExecutor.ThrowIfAborted();
			if (writeToLog)
			{
				ScriptLogger.Instance.WriteLine("Wait while move is in progress");
			}
			bool writeRequestsToLog = WriteRequestsToLog;
			WriteRequestsToLog = false;
			try
			{
				Reply reply = _commandsObject.WaitUntilMoveIsDone(delegate
				{
					ScriptExecutor.ThrowIfAborted();
					if (writeToLog)
					{
						ScriptLogger.Instance.Write(".");
					}
				});
			}
			finally
			{
				WriteRequestsToLog = writeRequestsToLog;
			}
		}

		public string CurrentDateTime => DateTime.Now.ToLongDateTimeString();

		public string SonoLabVersion => Standards.Instance.ApplicationVersionFull;

		public ICoordinate CreateCoordinate(params double[] coordinates)
		{
			ScriptExecutor.ThrowIfAborted();
			return new Coordinate(coordinates);
		}

		public object GetConfigSettingValue(string name)
		{
			return InstrumentConfigurationManager.GetConfigSettingValue(name);
		}

		public void SetConfigSettingValue(string name, object value)
		{
			InstrumentConfigurationManager.SetConfigSettingValue(name, value);
		}

		public string SonoLab10Folder => Standards.Instance.SonoLab10Directory;

		public string SonoLab10LogsFolder
		{
			get
			{
				// Cluster instruments keep their logs in a subfolder named after the cluster
				// instrument name.
				if (InstrumentConfiguration.IsClusterInstrument)
				{
					return Standards.Instance.SonoLab10LogsDirectory + "\\" + InstrumentConfiguration.ClusterInstrumentName;
				}
				else
				{
					return Standards.Instance.SonoLab10LogsDirectory;
				}
			}
		}

		public string Help()
		{
			ScriptExecutor.ThrowIfAborted();
			// Fixed text naming the builtin objects available to scripts.
			return "Builtins:\nAcoustic220: acoustic controller\nexcel: basic Excel spreadsheet operations\nexcelRange: Excel Range operations\nhelpers: scripting utilities\nlogwin: log window\ninstrument: instrument access\nmotion: methods used by motion macros";
		}
	}
}
