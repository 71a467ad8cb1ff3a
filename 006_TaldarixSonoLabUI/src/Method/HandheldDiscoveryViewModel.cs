/*
 * Walks the user through finding the serial port of a handheld RFID reader by comparing the system
 * port list before and after it is plugged in. If any ports exist at construction, the dialog
 * first asks the user to unplug the handheld. Continue then records the current ports and switches
 * to asking the user to connect it. In that state Continue waits, picks a port that was not in the
 * recorded list and has the RFID manager test it. The dialog closes with true on success and stays
 * open for another try otherwise. Cancel closes it with false.
 */
namespace Taldarix.SonoLab.UI.Method
{
	using System.Linq;

	using Taldarix.Common;
	using Taldarix.Common.Events;
	using Taldarix.Common.Interfaces;

	using Prism.Commands;
	using Prism.Events;

	public class HandheldDiscoveryViewModel : DialogViewModelBase
	{
		///////////////////////////////////////////////////////////////////////////
		#region --  Private fields  -------------------------------------------
		///////////////////////////////////////////////////////////////////////////

		private readonly IHandheldRFIDManager _handheldRfidManager;
		private readonly IDialogBoxManager _dialogBoxManager;
		private readonly ILogger _logger = LoggerManager.GetLogger();

		private UserAssistedDiscoveryState _state = UserAssistedDiscoveryState.Undetermined;
		private string[] _portsBeforeHandheldConnected = new string[0];
		private bool _testingForHandheld = false;

		#endregion  Private fields

		///////////////////////////////////////////////////////////////////////////
		#region --  Constructor  ----------------------------------------------
		///////////////////////////////////////////////////////////////////////////

		public HandheldDiscoveryViewModel(IEventAggregator eventAggregator, IDialogBoxManager dialogBoxManager, IHandheldRFIDManager handheldRfidManager)
		{
			_dialogBoxManager = dialogBoxManager;
			_handheldRfidManager = handheldRfidManager;

			_eventAggregator = eventAggregator;
			_eventAggregator.GetEvent<StatusHandheldRFIDConnectedChanged>().Subscribe(HandleHandheldRFIDConnectionChanged);

			// With no ports there is nothing to exclude, so the step that asks the user to unplug
			// the handheld is skipped and the recorded list stays empty.
			if (PortManager.SystemPorts.Length == 0)
			{
				_state = UserAssistedDiscoveryState.WaitingForHandheldConnect;
				_portsBeforeHandheldConnected = new string[0];
			}
			else
			{
				_state = UserAssistedDiscoveryState.WaitingForHandheldDisconnect;
			}

			ContinueOrConnectCommand = new DelegateCommand(Exec_ContinueOrConnectCommand, CanExec_ContinueOrConnectCommand);
			CancelConnectCommand = new DelegateCommand(Exec_CancelConnectCommand);
		}

		#endregion  Constructor

		private void HandleHandheldRFIDConnectionChanged(bool isConnected)
		{
		}

		///////////////////////////////////////////////////////////////////////////
		#region --  public properties  ----------------------------------------
		///////////////////////////////////////////////////////////////////////////

		public string Title
		{
			get
			{
				// The title and the visibility of the no-longer-connected warning both follow the
				// manager's LastCommandSucceeded flag.
				if (_handheldRfidManager.LastCommandSucceeded)
					return "Connect Handheld RFID";
				return "Handheld RFID Not Responding";
			}
		}

		public string Instructions
		{
			get
			{
				if (_state == UserAssistedDiscoveryState.WaitingForHandheldConnect)
				{
					return "Please connect the handheld RFID. When you are sure the handheld is connected, click the Continue button.";
				}
				else
				{
					return "Make sure the handheld is disconnected. If it is currently connected, unplug it."
						+ System.Environment.NewLine
						+ "When you are sure the handheld is NOT connected, click the Continue button."
						;
				}
			}
		}

		public bool IsNoLongerConnectedWarningVisible
		{
			get
			{
				return _handheldRfidManager.LastCommandSucceeded;
			}
		}

		public string HandheldNoLongerConnectedWarning
		{
			get
			{
				return "The handheld RFID is no longer connected on " + _handheldRfidManager.LastHandheldDiscoveryResult.TestedCommPort;
			}
		}

		/////  public properties ///
		#endregion  public properties

		///////////////////////////////////////////////////////////////////////////
		#region --  private methods  ------------------------------------------
		///////////////////////////////////////////////////////////////////////////

		private void RememberPortsBeforeHandheldConnected()
		{
			// Taken when the user confirms the handheld is unplugged; every port in this list is
			// excluded from the later search.
			_portsBeforeHandheldConnected = PortManager.SystemPorts;
		}

		#endregion  private methods  

		///////////////////////////////////////////////////////////////////////////
		#region --  private properties  -----------------------------------------
		///////////////////////////////////////////////////////////////////////////

		private bool TestingForHandheld
		{
			get => _testingForHandheld;
			set
			{
				// Raising CanExecuteChanged only on a real change lets the Continue button
				// re-query CanExec and grey out while a test runs.
				if (_testingForHandheld != value)
				{
					_testingForHandheld = value;
					ContinueOrConnectCommand.RaiseCanExecuteChanged();
				}
			}
		}

		#endregion  private properties

		///////////////////////////////////////////////////////////////////////////
		#region --  public commands  ------------------------------------------
		///////////////////////////////////////////////////////////////////////////
		public DelegateCommand ContinueOrConnectCommand { get; private set; }
		private async void Exec_ContinueOrConnectCommand()
		{
			UILogger.LogCommand(UICommand.Handheld_AutoDiscovery_Continue);

			switch (_state)
			{
				case UserAssistedDiscoveryState.WaitingForHandheldConnect:
					_logger.Info("state = WaitingForHandheldConnect");
					string portToTest = string.Empty;
					// Continue is disabled before the wait, and the finally block re-enables it on
					// every exit path, including the early return and a failed test.
					TestingForHandheld = true;
					SystemHelpers.DoEvents();
					try
					{
						UIHelpers.UseWaitCursor(() =>
						{
							System.Threading.Thread.Sleep(3000);
							string[] systemPortsNow = PortManager.SystemPorts;
							// Compares counts only, so a port that vanished while a new one
							// appeared leaves the count unchanged and shows the message. Example:
							// recorded [COM1], now [COM1, COM3] leads to COM3 being tested.
							if (systemPortsNow.Length <= _portsBeforeHandheldConnected.Length)
							{
								_dialogBoxManager.ShowMessage("Please click Continue only after connecting the handheld", "No handheld device detected");
							}
							else
							{
								// Only the first port not in the recorded list is tested; any
								// other new ports are ignored this time.
								foreach (string portNow in systemPortsNow)
								{
									if (!_portsBeforeHandheldConnected.Contains(portNow))
									{
										portToTest = portNow;
										break;
									}
								}
							}
						});
						// Without a new port, the handler returns without testing and the dialog
						// stays in the connect state.
						if (string.IsNullOrEmpty(portToTest))
							return;
						// If the test fails the state and the recorded list are unchanged, so the
						// user can press Continue again to repeat the search.
						IHandheldDiscoveryResult result = await _handheldRfidManager.TestForHandheld(portToTest);

						if (result.Outcome.DiscoverySucceeded())
						{
							DialogResult = true;
							RequestClose();
						}
					}
					finally
					{
						TestingForHandheld = false;
					}
					break;

				case UserAssistedDiscoveryState.WaitingForHandheldDisconnect:
					_logger.Info("state = WaitingForHandheldDisconnect");
					RememberPortsBeforeHandheldConnected();
					// Instructions is computed from _state, so it has to be raised by hand for the
					// bound text to switch to the connect prompt.
					_state = UserAssistedDiscoveryState.WaitingForHandheldConnect;
					RaisePropertyChanged(nameof(Instructions));
					break;

				default:
					break;
			}
		}
		private bool CanExec_ContinueOrConnectCommand()
		{
			return !TestingForHandheld;
		}

		public DelegateCommand CancelConnectCommand { get; private set; }
		private void Exec_CancelConnectCommand()
		{
			UILogger.LogCommand(UICommand.Handheld_AutoDiscovery_Cancel);
			DialogResult = false;
			RequestClose();
		}
		#endregion  public commands
	}
}
