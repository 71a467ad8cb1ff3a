/*
 * Provides an engineering terminal for the motion controller. Text in MessageText is echoed to a
 * bounded terminal list, optionally delayed, sent through the instrument, and then the reply or
 * the exception text is appended. Messages can also be queued with their delay and sent in order
 * as a batch, after which the queue is emptied. A dispatcher timer, off by default, polls the
 * instrument every three seconds for unsolicited controller messages and is switched off when a
 * method starts executing. ActivateTab subscribes to connection changes, reads the firmware
 * version and refreshes the command states, and DeactivateTab removes that subscription.
 */
using log4net;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
 
using Taldarix.Common.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
	/// <summary>
	/// This view model is used by Galil terminal and service utility. 
	/// </summary>
	public class GalilTerminalViewModel : ViewModelBase
	{
		/// <summary>
		/// Cap on terminal lines. AddMessageToTerminal drops the oldest lines beyond this count.
		/// </summary>
		private const int MAX_MESSAGES_TO_DISPLAY = 400;
		/// <summary>
		/// Upper bound, in ms, for the send delay. The delay moves in 1000 ms steps, so it ranges
		/// over 0, 1000, ..., 20000.
		/// </summary>
		private const int MAX_DELAY_BEFORE_SENDING = 20000;  //max delay can be 20 sec

		/// <summary>
		/// Whether the motion subsystem is connected. It is seeded in ActivateTab and then updated
		/// from the connection event.
		/// </summary>
		bool _motionConnectionStatus;

		IInstrumentStatus _instrumentStatus;
		readonly ILogger _logger = LoggerManager.GetLogger();
		IInstrument _instrument;
		IMotionController _motion;
		DispatcherTimer _dispatcherTimer;
		/// <summary>
		/// Backs QueryStateInProgress, which disables the query command while a query runs.
		/// </summary>
		bool _queryStateInProgress = false;
		/// <summary>
		/// Delay in ms applied before each direct send. It starts at 0 and is changed only by the
		/// increase and decrease commands.
		/// </summary>
		int _delayBeforeSending = 0;
		ObservableCollection<string> _terminalMessages = new ObservableCollection<string>();
		string _messageText = string.Empty;
		/// <summary>
		/// Pending batch, where each entry keeps its own delay. _batchedMessageDisplay holds their
		/// text in the same order, and ClearBatchedMessages empties both together.
		/// </summary>
		List<BatchedMessage> _batchedMessages = new List<BatchedMessage>();
		ObservableCollection<string> _batchedMessageDisplay = new ObservableCollection<string>();
		/// <summary>
		/// Token from the subscription made in ActivateTab, kept so DeactivateTab can remove
		/// exactly that subscription.
		/// </summary>
		SubscriptionToken _statusMotionConnectedChanged;
		string _GMessageEnabledStatus = "Disable Galil monitoring";
		string _firmwareVersion = string.Empty;
		SubscriptionToken _statusMethodStateChanged;

		public GalilTerminalViewModel(IInstrumentStatus instrumentStatus, IInstrument instrument, IMotionController motionController)
		{
			// With no motion system configured, the constructor returns before any dependency,
			// command or timer is assigned.
			if (InstrumentConfiguration.Motion_System == MotionSystem.None) return;

			_instrumentStatus = instrumentStatus;
			_instrument = instrument;
			_motion = motionController;

			SendMessageCommand = new DelegateCommand(Exec_SendMessageCommand, CanExec_SendMessageCommand);
			StopAllMotorsCommand = new DelegateCommand(Exec_StopAllMotorsCommand, CanExec_StopAllMotorsCommand);
			BatchMessageCommand = new DelegateCommand(Exec_BatchMessageCommand, CanExec_BatchMessageCommand);
			ToggleGMessageCommand = new DelegateCommand(Exec_ToggleGMessageCommand, Can_ExecToggleGMessageCommand);
			ClearTerminalCommand = new DelegateCommand(Exec_ClearTerminalCommand);
			CopyToClipboardCommand = new DelegateCommand(Exec_CopyToClipboardCommand);
			QueryGalilStatusCommand = new DelegateCommand(Exec_QueryGalilStatusCommand, CanExec_QueryGalilStatusCommand);
			CopyMessageToClipboardCommand = new DelegateCommand(Exec_CopyMessageToClipboardCommand);
			PasteMessageFromClipboardCommand = new DelegateCommand(Exec_PasteMessageFromClipboardCommand);
			DecreaseDelayCommand = new DelegateCommand(Exec_DecreaseDelayCommand, CanExec_DecreaseDelayCommand);
			IncreaseDelayCommand = new DelegateCommand(Exec_IncreaseDelayCommand, CanExec_IncreaseDelayCommand);
			SendBatchCommand = new DelegateCommand(Exec_SendBatchCommandCommand, CanExec_SendBatchCommand);
			ClearBatchCommand = new DelegateCommand(Exec_ClearBatchCommand, CanExec_ClearBatchCommand);
			LoadFirmwareCommand = new DelegateCommand(Exec_LoadFirmwareCommand);
			StopMotorCommand = new DelegateCommand<string>(Exec_StopMotorCommand, CanExec_StopMotorCommand);

			// On every method state change the toggle command re-evaluates, because it is allowed
			// only while no method executes. If a method starts executing while polling is on,
			// polling is turned off on the UI thread and the terminal reports it.
			_statusMethodStateChanged = _eventAggregator.GetEvent<MethodStateChanged>().Subscribe((state) =>
			{
				if (state.IsExecuting())
				{
					if (_dispatcherTimer.IsEnabled)
					{
						UIHelpers.InvokeAsync(() =>
						{
							_dispatcherTimer.IsEnabled = false;
							GMessageEnabledStatus = "Enable Galil monitoring";
							AddMessageToTerminal(">> Galil is not being monitored for async messages");
						});
					}
				}
				ToggleGMessageCommand.RaiseCanExecuteChanged();
			});

			// The timer is created disabled, so polling starts only when the toggle command
			// enables it.
			_dispatcherTimer = new DispatcherTimer();
			_dispatcherTimer.Tick += CheckForMessageFromGalil;
			_dispatcherTimer.Interval = TimeSpan.FromSeconds(3);
			_dispatcherTimer.IsEnabled = false;
		}
		/// <summary>
		/// Adds the given message to the terminal. If there are too many messages being stored, the oldest ones will be discarded.
		/// </summary>
		private void AddMessageToTerminal(string message)
		{
			// The trim runs after the add. For example, with 400 lines stored, adding one gives
			// 401 and removes the line at index 0.
			_terminalMessages.Add(message);
			// Limit the number of messages we retain so that we don't keep the GUI from being responsive
			while (_terminalMessages.Count > MAX_MESSAGES_TO_DISPLAY)
			{
				_terminalMessages.RemoveAt(0);
			}
			RaisePropertyChanged("TerminalMessages");
		}

		#region SendMessageCommand
		public DelegateCommand SendMessageCommand { get; private set; }

		void Exec_SendMessageCommand()
		{
			// The command is echoed before it is sent, so it appears in the terminal ahead of its
			// reply.
			UILogger.LogValue(UICommand.Engineering_GalilTerminal_SendMessage, MessageText);
			AddMessageToTerminal(MessageText);
			UIHelpers.UseWaitCursor(() =>
			{
				if (DelayBeforeSending > 0)
				{
					// Thread.Sleep blocks whichever thread runs this delegate for the whole delay,
					// up to 20 s.
					Thread.Sleep(DelayBeforeSending);
				}

				try
				{
					// The reply is shown with a " => " prefix. A failure is written to the
					// terminal as the full exception text instead of being rethrown.
					string result = _instrument.SendGalilMessage(MessageText);
					AddMessageToTerminal(" => " + result);
				}
				catch (Exception ex)
				{
					AddMessageToTerminal(ex.ToString());
				}
			});
		}

		bool CanExec_SendMessageCommand()
		{
			// Whitespace-only text counts as empty, so the command stays disabled until real text
			// is entered.
			bool isMessageValid = MessageText.Trim().Length > 0;
			return _instrumentStatus.MotionConnected.MotionSubsystemConnected() && isMessageValid;
		}
		#endregion SendMessageCommand

		#region StopAllMotorsCommand
		public DelegateCommand StopAllMotorsCommand { get; private set; }

		bool CanExec_StopAllMotorsCommand()
		{
			return _instrumentStatus.MotionConnected.MotionSubsystemConnected();
		}

		void Exec_StopAllMotorsCommand()
		{
			// The logged value is the text as it was before it is replaced on the next line.
			UILogger.LogValue(UICommand.Engineering_GalilTerminal_StopAllMotors, MessageText);
			// The fixed controller command replaces whatever the user typed and stays in the
			// message box afterwards.
			MessageText = @"ST;Status=Status&@COM[Moving];Status=Status&@COM[IsDither];MvEndCnt=MoveCnt";
			AddMessageToTerminal(MessageText);
			UIHelpers.UseWaitCursor(() =>
			{
				if (DelayBeforeSending > 0)
				{
					Thread.Sleep(DelayBeforeSending);
				}

				try
				{
					string result = _instrument.SendGalilMessage(MessageText);
					AddMessageToTerminal(" => " + result);
				}
				catch (Exception ex)
				{
					AddMessageToTerminal(ex.ToString());
				}
			});
		}
		#endregion StopAllMotorsCommand

		#region BatchMessageCommand
		public DelegateCommand BatchMessageCommand { get; private set; }

		public void Exec_BatchMessageCommand()
		{
			UILogger.LogValue(UICommand.Engineering_GalilTerminal_Batch, MessageText);
			// The current text and the current delay are captured together. For example, queuing
			// "A" at 2000 ms, raising the delay to 5000 ms and queuing "B" makes the batch wait
			// 2000 ms before A and 5000 ms before B.
			BatchedMessage message = new BatchedMessage(MessageText, DelayBeforeSending);
			_batchedMessages.Add(message);
			_batchedMessageDisplay.Add(message.ToString());
			RaisePropertyChanged("BatchedMessageDisplay");
			// The queue is now non-empty, so the send and clear commands are re-evaluated.
			SendBatchCommand.RaiseCanExecuteChanged();
			ClearBatchCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Queuing needs only non-blank text, not a connection. The connection is checked when the
		/// batch is sent.
		/// </summary>
		public bool CanExec_BatchMessageCommand() { return MessageText.Trim().Length > 0; }

		#endregion BatchMessageCommand

		#region ToggleGMessageCommand
		public DelegateCommand ToggleGMessageCommand { get; private set; }

		bool Can_ExecToggleGMessageCommand()
		{
			return _instrumentStatus.CurrentMethodState.IsntExecuting();
		}

		void Exec_ToggleGMessageCommand()
		{
			// The label always names the action the next click will perform.
			if (_dispatcherTimer.IsEnabled)
			{
				UILogger.LogValue(UICommand.Engineering_GalilTerminal_ToggleGMessage, false);
				_dispatcherTimer.IsEnabled = false;
				GMessageEnabledStatus = "Enable Galil monitoring";
				AddMessageToTerminal(">> Galil is not being monitored for async messages");
			}
			else
			{
				UILogger.LogValue(UICommand.Engineering_GalilTerminal_ToggleGMessage, true);
				_dispatcherTimer.IsEnabled = true;
				GMessageEnabledStatus = "Disable Galil monitoring";
				AddMessageToTerminal(">> Galil is being monitored for async messages");
			}
		}
		#endregion ToggleGMessageCommand

		#region ClearTerminalCommand
		public DelegateCommand ClearTerminalCommand { get; private set; }

		void Exec_ClearTerminalCommand()
		{
			// Only the terminal is cleared. The batch queue is left as it is.
			_terminalMessages.Clear();
		}
		#endregion ClearTerminalCommand

		#region CopyToClipboardCommand
		public DelegateCommand CopyToClipboardCommand { get; private set; }

		void Exec_CopyToClipboardCommand()
		{
			var builder = new StringBuilder();
			foreach (var message in _terminalMessages)
			{
				builder.AppendLine(message);
			}
			// Every terminal line is followed by a line break in the copied text.
			System.Windows.Clipboard.SetText(builder.ToString());
		}
		#endregion CopyToClipboardCommand

		#region CopyMessageToClipboardCommand
		public DelegateCommand CopyMessageToClipboardCommand { get; private set; }

		void Exec_CopyMessageToClipboardCommand()
		{
			System.Windows.Clipboard.SetText(MessageText);
		}
		#endregion CopyMessageToClipboardCommand

		#region PasteMessageFromClipboardCommand

		public DelegateCommand PasteMessageFromClipboardCommand { get; private set; }

		void Exec_PasteMessageFromClipboardCommand()
		{
			// Pasted text is trimmed, and the MessageText setter refreshes the send and batch
			// commands.
			MessageText = System.Windows.Clipboard.GetText().Trim();
		}
		#endregion PasteMessageFromClipboardCommand

		#region QueryGalilStatusCommand
		public DelegateCommand QueryGalilStatusCommand { get; private set; }

		void Exec_QueryGalilStatusCommand()
		{
			UILogger.LogCommand(UICommand.Engineering_GalilTerminal_QueryStatus);
			QueryStateInProgress = true;
			// An empty Invoke at Background priority returns only after the dispatcher has handled
			// queued work of higher priority, so bindings can show the busy flag before the query
			// blocks.
			Application.Current.Dispatcher.Invoke(() => { }, DispatcherPriority.Background);
			try
			{
				UIHelpers.UseWaitCursor(() =>
				{
					try
					{
						string response = _motion.QueryControllerState();
						// The controller's reply is split on Environment.NewLine, and each line is
						// added with its trailing whitespace removed.
						string[] lines = response.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
						foreach (string line in lines)
						{
							AddMessageToTerminal(line.TrimEnd() ?? "");
						}
					}
					catch (Exception ex)
					{
						AddMessageToTerminal(ex.ToString());
					}
				});
			}
			finally
			{
				// The flag is reset even if the wait-cursor call throws.
				QueryStateInProgress = false;
			}
		}

		bool CanExec_QueryGalilStatusCommand()
		{
			// Unlike the other commands, this one requires the exact Connected state rather than
			// MotionSubsystemConnected.
			return _instrumentStatus.MotionConnected == MotionConnectionState.Connected && !QueryStateInProgress;
		}
		#endregion

		public bool QueryStateInProgress
		{
			get { return _queryStateInProgress; }
			set { SetProperty(ref _queryStateInProgress, value); }
		}

		public DelegateCommand DecreaseDelayCommand { get; private set; }
		void Exec_DecreaseDelayCommand()
		{
			// Both delay commands are refreshed after each step. For example, going from 1000 to 0
			// disables decrease and enables increase.
			if (DelayBeforeSending > 0)
			{
				DelayBeforeSending -= 1000;
				IncreaseDelayCommand.RaiseCanExecuteChanged();
				DecreaseDelayCommand.RaiseCanExecuteChanged();
			}
		}

		bool CanExec_DecreaseDelayCommand()
		{
			return DelayBeforeSending > 0;
		}

		public DelegateCommand IncreaseDelayCommand { get; private set; }
		void Exec_IncreaseDelayCommand()
		{
			// Stepping from 19000 to 20000 reaches MAX_DELAY_BEFORE_SENDING and disables increase.
			if (DelayBeforeSending < MAX_DELAY_BEFORE_SENDING)
			{
				DelayBeforeSending += 1000;
				IncreaseDelayCommand.RaiseCanExecuteChanged();
				DecreaseDelayCommand.RaiseCanExecuteChanged();
			}
		}

		bool CanExec_IncreaseDelayCommand()
		{
			return DelayBeforeSending < MAX_DELAY_BEFORE_SENDING;
		}

		#region SendBatchCommand
		public DelegateCommand SendBatchCommand { get; private set; }

		bool CanExec_SendBatchCommand()
		{
			// Sending needs both a connected motion subsystem and at least one queued message.
			bool haveMessageInQueue = _batchedMessages.Count > 0;
			return _instrumentStatus.MotionConnected.MotionSubsystemConnected() && haveMessageInQueue;
		}

		void Exec_SendBatchCommandCommand()
		{
			UILogger.LogCommand(UICommand.Engineering_GalilTerminal_SendBatch);
			UIHelpers.UseWaitCursor(() =>
			{
				// Each message is attempted in queue order after its own stored delay. A failure
				// is written to the terminal and the loop continues with the next message.
				foreach (var message in _batchedMessages)
				{
					AddMessageToTerminal(message.Message);

					if (message.DelayBeforeSending > 0)
					{
						Thread.Sleep(message.DelayBeforeSending);
					}

					try
					{
						string result = _instrument.SendGalilMessage(message.Message);
						AddMessageToTerminal(" => " + result);
					}
					catch (Exception ex)
					{
						AddMessageToTerminal(ex.ToString());
					}
				}

				// The queue is emptied after the loop whether or not any send failed.
				ClearBatchedMessages();
			});
		}
		#endregion SendBatchCommand

		#region ClearBatchCommand
		public DelegateCommand ClearBatchCommand { get; private set; }

		bool CanExec_ClearBatchCommand()
		{
			bool haveMessageInQueue = _batchedMessages.Count > 0;
			return haveMessageInQueue;
		}

		private void ClearBatchedMessages()
		{
			// Both lists are cleared together, and the send and clear commands are re-evaluated
			// against the now empty queue.
			_batchedMessages.Clear();
			_batchedMessageDisplay.Clear();
			ClearBatchCommand.RaiseCanExecuteChanged();
			SendBatchCommand.RaiseCanExecuteChanged();
			RaisePropertyChanged("BatchedMessageDisplay");
		}

		void Exec_ClearBatchCommand()
		{
			UILogger.LogCommand(UICommand.Engineering_GalilTerminal_ClearBatch);
			ClearBatchedMessages();
		}
		#endregion ClearBatchCommand

		#region LoadFirmwareCommand
		public DelegateCommand LoadFirmwareCommand { get; private set; }

		void LoadFirmware()
		{
			// The dialog suggests .dmc controller code files but also allows any file.
			Microsoft.Win32.OpenFileDialog dlgOpenFile = new Microsoft.Win32.OpenFileDialog()
			{
				DefaultExt = ".dmc",
				Filter = "Galil code files|*.dmc|All Files|*.*"
			};
			bool? result = dlgOpenFile.ShowDialog();

			// A null or false dialog result, such as a cancel, does nothing.
			if (result.GetValueOrDefault())
			{
				string selectedFile = dlgOpenFile.FileName;
				UIHelpers.UseWaitCursor(() =>
				{
					UILogger.LogValue(UICommand.Engineering_GalilTerminal_LoadFirmwareFile, selectedFile);
					_motion.LoadFirmware(selectedFile);
					// The version is read back after loading so the displayed firmware matches the
					// controller.
					FirmwareVersion = _motion.GetFirmwareVersion();
					AddMessageToTerminal("Firmware loaded");
				});
			}
		}

		void Exec_LoadFirmwareCommand()
		{
			LoadFirmware();
		}

		#endregion LoadFirmwareCommand

		#region Exposed properties
		/// <summary>
		/// The messages that are sent/received to/from the motion controller
		/// </summary>
		public ObservableCollection<string> TerminalMessages { get { return _terminalMessages; } }
		/// <summary>
		/// The messages currently batched and ready to send.
		/// </summary>
		public ObservableCollection<string> BatchedMessageDisplay { get { return _batchedMessageDisplay; } }
		/// <summary>
		/// The message to be sent to the controller.
		/// </summary>
		public string MessageText
		{
			get { return _messageText; }
			set
			{
				// don't raise the command change if the string is the same (or we'll get a whole bunch of useless firings)
				if (string.Compare(_messageText, value) != 0)
				{
					// SetProperty runs only when the text differs, but the two commands below are
					// refreshed on every assignment.
					SetProperty(ref _messageText, value);
				}
				SendMessageCommand.RaiseCanExecuteChanged();
				BatchMessageCommand.RaiseCanExecuteChanged();
			}
		}
		/// <summary>
		/// Whether the Galil is connected. 
		/// </summary>
		public bool MotionConnectionStatus
		{
			get { return _motionConnectionStatus; }
			set
			{
				// A change in connection re-evaluates the send, batch and query commands.
				SetProperty(ref _motionConnectionStatus, value);
				SendMessageCommand.RaiseCanExecuteChanged();
				BatchMessageCommand.RaiseCanExecuteChanged();
				QueryGalilStatusCommand.RaiseCanExecuteChanged();
			}
		}
		#endregion

		/// <summary>
		/// This function is called when timer ticks tack. Instrument layer sends "GMessage" to read Galil messages
		/// </summary>
		private void CheckForMessageFromGalil(object sender, EventArgs e)
		{
			try
			{
				// Called on each timer tick. Only a non-empty message is appended to the terminal.
				string msg = _instrument.ReadGalilMessage();
				if (!string.IsNullOrEmpty(msg))
				{
					AddMessageToTerminal(msg);
				}
			}
			catch (Exception ex)
			{
				// Polling errors go to the log at Info level rather than the terminal, so a
				// repeated failure does not add terminal lines every three seconds.
				_logger.Info(string.Format("Exception when calling Galil GMessage:{0}{1}", Environment.NewLine, ex));
			}
		}

		public string GMessageEnabledStatus
		{
			get { return _GMessageEnabledStatus; }
			set { SetProperty(ref _GMessageEnabledStatus, value); }
		}

		/// <summary>
		/// Delay time, in ms, before sending message to Galil.
		/// </summary>
		int DelayBeforeSending
		{
			get { return _delayBeforeSending; }
			set
			{
				// DelayBeforeSendingStr is derived from this value, so its change is raised as
				// well.
				SetProperty(ref _delayBeforeSending, value);
				RaisePropertyChanged("DelayBeforeSendingStr");
			}
		}
		/// <summary>
		/// Delay before sending in with units.
		/// </summary>
		public string DelayBeforeSendingStr
		{
			get
			{
				// For example, a delay of 3000 is shown as "3000 ms".
				return DelayBeforeSending.ToString() + " ms";
			}
		}

		/// <summary>
		/// The version of firmware currently loaded on the controller.
		/// </summary>
		public string FirmwareVersion
		{
			get { return _firmwareVersion; }
			set
			{
				string val = value;
				// A null or empty version is shown as "N/A".
				if (string.IsNullOrEmpty(val))
				{
					val = "N/A";
				}
				SetProperty(ref _firmwareVersion, val);
			}
		}

		public void ActivateTab()
		{
			// The status is seeded from the current state, then kept current through a UI-thread
			// subscription that holds a strong reference. Each ActivateTab call should be matched
			// by one DeactivateTab call, because the token field keeps only the latest
			// subscription.
			MotionConnectionStatus = _instrumentStatus.MotionConnected.MotionSubsystemConnected();
			_statusMotionConnectedChanged = _eventAggregator.GetEvent<StatusMotionConnectedChanged>().Subscribe(
				connection => { MotionConnectionStatus = connection.MotionSubsystemConnected(); }, ThreadOption.UIThread, true);

			FirmwareVersion = _motion.GetFirmwareVersion();

			SendMessageCommand.RaiseCanExecuteChanged();
			BatchMessageCommand.RaiseCanExecuteChanged();
			ToggleGMessageCommand.RaiseCanExecuteChanged();
			StopAllMotorsCommand.RaiseCanExecuteChanged();
			StopMotorCommand.RaiseCanExecuteChanged();
		}

		public void DeactivateTab()
		{
			// Removes the subscription made by the most recent ActivateTab.
			_eventAggregator.GetEvent<StatusMotionConnectedChanged>().Unsubscribe(_statusMotionConnectedChanged);
		}

		#region Independent Motion, stop axis/motor commands

		/// <summary>
		/// Motor A name. For example: "Arm". 
		/// </summary>
		public string MotorAName
		{
			get
			{
				return InstrumentConfiguration.Motion_FirstAxisName;
			}
		}

		/// <summary>
		/// Motor B name. For example: "Well". 
		/// </summary>
		public string MotorBName
		{
			get
			{
				return InstrumentConfiguration.Motion_SecondAxisName;
			}
		}

		/// <summary>
		/// Motor C name. For example: "Theta".
		/// </summary>
		public string MotorCName
		{
			get
			{
				// Empty when two or fewer axes are configured. MotorDName below is empty when
				// three or fewer are configured.
				return (InstrumentConfiguration.Motion_NumberOfAxes <= 2) ? string.Empty : InstrumentConfiguration.Motion_ThirdAxisName;
			}
		}

		/// <summary>
		/// The name of motor D, no default is provided.
		/// </summary>
		public string MotorDName
		{
			get
			{
				return (InstrumentConfiguration.Motion_NumberOfAxes <= 3) ? string.Empty : InstrumentConfiguration.Motion_FourthAxisName;
			}
		}

		/// <summary>
		/// Visibility of motor A. Always true for now. 
		/// </summary>
		public bool MotorAVisibility
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Visibility of motor B. Always true for now. 
		/// </summary>
		public bool MotorBVisibility
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Visibility of motor C, motor C only shows in machines with 3 motors or more. 
		/// </summary>
		public bool MotorCVisibility
		{
			get
			{
				// Shown only when at least 3 axes are configured. Motor D needs at least 4.
				return InstrumentConfiguration.Motion_NumberOfAxes >= 3;
			}
		}

		/// <summary>
		/// Visibility of motor D, motor D only shows in machines with 4 motors. 
		/// </summary>
		public bool MotorDVisibility
		{
			get
			{
				return InstrumentConfiguration.Motion_NumberOfAxes >= 4; ;
			}
		}
		/// <summary>
		/// Attached to the click event of stop command buttons. Use parameter "name" to check which motor/axis wants to be stopped. 
		/// </summary>  
		public DelegateCommand<string> StopMotorCommand { get; set; }

		private void Exec_StopMotorCommand(string motorName)
		{
			UILogger.LogValue(UICommand.Engineering_GalilTerminal_StopMotor, motorName);
			_logger.Info("stopping axis " + motorName);
			AddMessageToTerminal("Stopping motor " + motorName);

			// The name is matched against the configured names in the order A to D, and the first
			// match stops axis 0 to 3. A name that matches none is only logged and echoed.
			if (motorName == MotorAName)
			{
				_instrument.StopMotor(0);
			}
			else if (motorName == MotorBName)
			{
				_instrument.StopMotor(1);
			}
			else if (motorName == MotorCName)
			{
				_instrument.StopMotor(2);
			}
			else if (motorName == MotorDName)
			{
				_instrument.StopMotor(3);
			}

		}

		/// <summary>
		/// Used when deciding if Stop command buttons should be enabled or disabled. 
		/// </summary>
		/// <param name="arg">string that dictates what motor/axis Stop command will affect</param>
		private bool CanExec_StopMotorCommand(string arg)
		{
			// Stop buttons are always enabled, whatever the connection state.
			return true;
		}

		#endregion Independent Motion, stop axis/motor commands
	}

}
