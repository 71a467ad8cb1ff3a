/*
 * Drives the desktop application's startup and shutdown on top of the base application class.
 * Preinitialize puts up a splash window. Initialize prepares the unlock dialog and subscribes to
 * homing, acoustics and method-state events. Start may run the unlock dialog before the base
 * start, then builds the main window. AfterStart closes the splash and works through the startup
 * checks and prompts. CancelShutdown runs the exit prompts in a fixed order and stops at the first
 * one that asks to keep running; the splash window is shared state that is shown, hidden and
 * closed from several of these paths.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.History;
using Taldarix.SonoLab.UI.ViewModels;
using System;
using System.Management;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Taldarix.SonoLab.Service;
using System.Threading;
using Prism.Events;
using Unity;

namespace Taldarix.SonoLab.UI
{
	public abstract class UIApplication : SonoLabApplication, IUIApplication
	{
		/// <summary>
		/// Upper bound on the wait for history folder loading in AfterStart: 180 * 1000 = 180000
		/// milliseconds, which is three minutes when passed to WaitOne.
		/// </summary>
		private const int TIMEOUT_WAITING_FOR_LOAD_HISTORY_FOLDERS = 180 * 1000;

		/// <summary>
		/// Copy of whether the last published method state was executing. The acoustics handler
		/// reads it to hold back the critical error popup while a method runs.
		/// </summary>
		bool _isMethodRunning = false;
		/// <summary>
		/// Created in Initialize only when UI is shown. Start casts it to IUnlockScreen to read the
		/// user's choice once the modal dialog closes.
		/// </summary>
		Window _unlockDialog = null;
		/// <summary>
		/// Resolved even when no UI is shown; only the window itself depends on ShowUI.
		/// </summary>
		UnlockScreenDialogViewModel _unlockScreenViewModel = null;
		/// <summary>
		/// Null means no splash exists, so ShowSplashScreen creates one; otherwise it re-shows the
		/// hidden window. CloseSplashScreen sets it back to null on the UI thread.
		/// </summary>
		Window _splashScreen = null;
		/// <summary>
		/// Set when a splash is created and disposed by HandleBeforeShowDialog, so the splash is
		/// closed before the first dialog only.
		/// </summary>
		SubscriptionToken _beforeDialogSubscriptionToken = null;
		/// <summary>
		/// Kept so that a later start of homing can close an encoder warning that is still open.
		/// </summary>
		Window _encoderOutOfToleranceWindow = null;

		public UIApplication()
		{
		}

		/// <summary>
		/// The base runs first. Binding tracing is then lowered, and the splash is shown last so it
		/// stays visible during the rest of initialization.
		/// </summary>
		public override void Preinitialize()
		{
			base.Preinitialize();

			// Turn off binding errors - i.e. if a bound property is missing or spelled wrong
			System.Diagnostics.PresentationTraceSources.DataBindingSource.Switch.Level = System.Diagnostics.SourceLevels.Critical;

			ShowSplashScreen();
		}

		public override void Initialize()
		{
			base.Initialize();

			// If base initialization has already begun shutting down, the unlock screen is not
			// resolved and no event subscriptions are made.
			if (IsShuttingDown)
				return;

			_unlockScreenViewModel = _container.Resolve<UnlockScreenDialogViewModel>();
			_unlockScreenViewModel.Version = Standards.Instance.ApplicationVersionNumOnly;

			// Get UnlockScreen
			if (UIHelpers.ShowUI)
			{
				// The cast assumes the registered IUnlockScreen implementation is a Window.
				_unlockDialog = (Window)_container.Resolve<IUnlockScreen>();
				_unlockDialog.DataContext = _unlockScreenViewModel;
			}

			_eventAggregator.GetEvent<StatusHomingInProgress>().Subscribe(HandleStatusHomingInProgressChange);
			_eventAggregator.GetEvent<StatusAcousticsConnectedChanged>().Subscribe(HandleStatusAcousticsConnectedChange);
			_eventAggregator.GetEvent<Common.Events.MethodStateChanged>().Subscribe(HandleMethodStateChanged);
		}

		public async override Task Start()
		{
			// Set inside the UI delegate and read after Invoke returns, so the branch below only
			// sees the user's choice once the delegate has run.
			bool shutdownRequested = false;

			if (InstrumentConfiguration.Taldarix_ManField_Standalone && UIHelpers.ShowUI)
			{
				// All the UI stuff needs to be on the GUI thread. 
				UIHelpers.Invoke(new Action(delegate
				{
					// Hidden rather than closed, so the same splash can be shown again after a
					// successful unlock.
					HideSplashScreen();
					IUnlockScreen unlock = _unlockDialog as IUnlockScreen;
					
					// Show outside of the container for proper modality
					ExceptionHandler.ExecuteAndIgnoreAllExceptions(new Action(delegate
					{
						// Exceptions from the dialog are swallowed. The outcome comes only from
						// the unlock screen's State, and any state other than Unlock leads to
						// shutdown.
						_unlockDialog.ShowDialog();
					}), true);
					shutdownRequested = unlock.State != UnlockScreenState.Unlock;

					// The splash is re-shown only when shutdown was not requested and
					// configuration asks for it.
					if (InstrumentConfiguration.Taldarix_ShowSplashScreen && !shutdownRequested)
					{
						ShowSplashScreen();
					}
				}));
			};

			if (shutdownRequested)
			{
				Shutdown();
			}
			else
			{
				try
				{
					// On an unsupported instrument, the user picks emulation or shutdown. Either
					// way the main window is never created.
					await base.Start();
				}
				catch (SonoLabUnsupportedInstrumentException)
				{
					// Default Yes only takes effect if the dialog delegate does not assign a
					// result.
					MessageBoxResult result = MessageBoxResult.Yes;
					UIHelpers.Invoke(new Action(delegate
					{
						result = StaticDialogBoxManager.ShowMessage(
						"The connected instrument model (" + _instrument.InstrumentModel + ") is unsupported by this version of SonoLab.\n\n" +
						"Would you like to run in emulation mode?", "Unsupported Instrument", MessageBoxButton.YesNo, MessageBoxImage.Question);
					}));

					if (result == MessageBoxResult.Yes)
					{
						// Passed up to the caller as a different exception type, to be handled by
						// a switch to emulation mode.
						throw new SonoLabSwitchToEmulationModeException();
					}
					else
					{
						Shutdown();
						return;
					}
				}
				// Reached only when base.Start completed without throwing.
				CreateAndOpenMainWindow();
			}
		}

		void CreateAndOpenMainWindow()
		{
			// The view model is created in a Startup activity, and ViewModelsCreated is published
			// before ShowUI is checked. Headless runs therefore still get view models and the
			// event. Only window creation, sizing, showing and UIVisible depend on ShowUI.
			Invoke(new Action(delegate
			{
				StartupMessageHelper.SetStartupMessage("Creating UI objects", _logger);
				IUnityContainer container = UnityContainerSingleton.Instance;

				MainWindowViewModel mainWindowViewModel = CurrentActivityManager.BeginActivity<MainWindowViewModel>(ActivityType.Startup, ActivityOrigin.None, () =>
				{
					return container.Resolve<MainWindowViewModel>();
				});

				mainWindowViewModel.SonoLabApplication = this;
				_eventAggregator.GetEvent<UIEvents.ViewModelsCreated>().Publish();

				if (!UIHelpers.ShowUI)
					return;

				MainWindow mainWindow = container.Resolve<MainWindow>();

				mainWindow.DataContext = mainWindowViewModel;
				Application.Current.MainWindow = mainWindow;
				StaticDialogBoxManager.MainWindow = mainWindow;

				// Maximized only when configuration asks for it and the instrument is not a
				// cluster instrument.
				mainWindow.WindowState = InstrumentConfiguration.UI_MaximizeWindowOnStartup && !InstrumentConfiguration.IsClusterInstrument ? WindowState.Maximized : WindowState.Normal;

				if (!InstrumentConfiguration.Instrument_IsTouchScreen)
				{
					// On non-touch screens each dimension is capped at 1400x820 or the work area,
					// whichever is smaller. For example, a 1280x1000 work area gives 1280x820.
					Rect workingArea = SystemParameters.WorkArea;
					mainWindow.Width = Math.Min(1400, workingArea.Width);
					mainWindow.Height = Math.Min(820, workingArea.Height);
				}

				StartupMessageHelper.SetStartupMessage("Opening main window", _logger);
				mainWindow.Show();

				_eventAggregator.GetEvent<UIEvents.UIVisible>().Publish();
			}));
		}

		public override void AfterStart()
		{
			base.AfterStart();
			CloseSplashScreen();

			// The returned text is treated as starting with the prefix, which is stripped below.
			// For example, USER:operator1 switches to operator1; no match leaves userArg empty and
			// skips the switch.
			string userArg = CommandLineArgs.ArgStartsWith("USER:");
			if(!string.IsNullOrEmpty(userArg))
			{
				SwitchToClusterUser(userArg.Substring("USER:".Length));
			}

			// A critical error shows only a stop message and skips every later check and prompt,
			// including the PM reminder. ManField standalone ignores the flag here.
			if (_instrumentStatus.CriticalError && !InstrumentConfiguration.Taldarix_ManField_Standalone)
			{
				StaticDialogBoxManager.ShowMessage("The instrument has a critical error." + System.Environment.NewLine + System.Environment.NewLine +
					"The error condition must be resolved before the instrument can be used",
					"Critical Error", MessageBoxButton.OK, MessageBoxImage.Stop, 0, MessageBoxResult.OK);
			}
			else
			{
				// Warns when the API is enabled but the server object is missing, or exists but is
				// not running while no shutdown is underway. In emulation mode the message names
				// another SonoLab version as the cause.
				if (InstrumentConfiguration.API_IsEnabled && (_remoteApi == null || (!_remoteApi.IsRunning && !IsShuttingDown)))
				{
					if (InstrumentConfiguration.User_EmulationMode)
					{
						StaticDialogBoxManager.ShowMessage("API Server was already started for another version of SonoLab", "Cannot start API");
					}
					else
					{
						StaticDialogBoxManager.ShowMessage("Could not start API", "API not running");
					}
				}

				if (!_instrumentStatus.ChillerTempControlOn && InstrumentConfiguration.Instrument.GetWaterControlScheme().CanRunWithoutChiller())
				{
					StaticDialogBoxManager.ShowMessage("Unable to turn chiller remote control on - please check power and connections.", "Problem communicating with chiller");
				}

				// When the RFID host is down, homing, login, startup water behaviour and the
				// history disk check are all skipped.
				if (_instrumentStatus.IsRFIDHostDown)
				{
					StaticDialogBoxManager.ShowMessage($"A problem connecting to {InstrumentConfiguration.RFID_IP_Address}:{InstrumentConfiguration.RFID_IP_Port}" +
						$" requires the instrument to be power cycled.{Environment.NewLine}{Environment.NewLine}" +
						"Please shut down SonoLab, turn the instrument power off," + Environment.NewLine +
						"then wait for a count of ten before turning instrument power back on.", "Problem communicating with RFID", MessageBoxButton.OK, MessageBoxImage.Stop);
				}
				else
				{
					// Homing is prompted before login, and the login dialog comes before the water
					// behaviour and disk check.
					PromptToHome();

					OpenLoginViewIfLoginRequired();

					// CFF230 only records ControlTemperature as the startup water behaviour. It
					// does not run the base startup water routine.
					if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.CFF230)
					{
						_sonoLabSettingsRepository.StartupWaterBehavior = StartupWaterBehaviorOption.ControlTemperature;
					}
					else
					{
						base.DoStartupWaterBehavior();
					}

					if (InstrumentConfiguration.History_WarnAboutHistoryFolderDiskUsage)
					{
						// Blocks this thread for up to three minutes for the history folder
						// signal. On timeout the disk usage check is skipped and only a warning is
						// logged.
						if (this._waitingHistoryFoldersToLoad.WaitOne(TIMEOUT_WAITING_FOR_LOAD_HISTORY_FOLDERS))
						{
							StartupMessageHelper.SetStartupMessage("Checking history disk space", _logger);
							HistoryFolderDiskUsage.WarnAboutHistoryFolderDiskUsage();
						}
						else
						{
							_logger.Warn("Timed out waiting for history folders to load for disk usage calculations");
						}
					}
				}

				// Runs after both the RFID branch and the normal branch, but never after a
				// critical error.
				var reminderManager = UnityContainerSingleton.Instance.Resolve<PMReminderManager>();
				reminderManager.TryDisplayPMReminder();
			}
		}

		void PromptToHome()
		{
			// Asks only when a motion system exists and is connected, the app is not standalone,
			// board settings match, and either home is always wanted or not yet established. If
			// the startup dialog is turned off, result stays Yes and homing starts without asking.
			if ((InstrumentConfiguration.Motion_System != MotionSystem.None) &&
				_instrumentStatus.MotionConnected.MotionSubsystemConnected() &&
				!InstrumentConfiguration.Taldarix_ManField_Standalone &&
				!_instrumentStatus.BoardSettingsMismatch &&
				(InstrumentConfiguration.Instrument_AlwaysHomeOnStartup || _instrumentStatus.IsHomeEstablished == false))
			{
				MessageBoxResult result = MessageBoxResult.Yes;

				if (InstrumentConfiguration.Instrument_ShowHomeOnStartupDialog)
				{
					// For a door or cover that cannot be opened remotely and is open, the question
					// repeats while the user keeps pressing Yes with it still open. The loop ends
					// with Yes once it is closed, or with No.
					if (!InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable() && _instrumentStatus.DoorOrCoverOpen)
					{
						do
						{
							string subject = InstrumentConfiguration.Instrument_Cover.IsCover() ? "cover" : "door";
							string sentence = InstrumentConfiguration.Instrument_Cover.IsCover() ? $"Please close the {subject}." : $"Please make sure the {subject} is fully closed";
							result = StaticDialogBoxManager.ShowMessage($"The instrument needs to be homed in order to run methods, but the {subject} is open.\n\n" + sentence + ".\n\n" +
								"Press YES to home.\n" +
								"Press NO to continue without homing.",
								"Home Instrument?", MessageBoxButton.YesNo, MessageBoxImage.Question);
						}
						while (result == MessageBoxResult.Yes && _instrumentStatus.DoorOrCoverOpen);
					}
					else if (!InstrumentConfiguration.Taldarix_EmulateMotionController || !InstrumentConfiguration.Taldarix_EmulationStartupHomed)
					{
						result = StaticDialogBoxManager.ShowMessage("The instrument needs to be homed in order to run methods.\n\n" +
							"Press YES to home.\n" +
							"Press NO to continue without homing.",
							"Home Instrument?", MessageBoxButton.YesNo, MessageBoxImage.Question);
					}
					else
					{
						// With motion emulated and emulation configured to start homed, homing is
						// skipped without a dialog.
						result = MessageBoxResult.No;
					}
				}
				if (result == MessageBoxResult.Yes)
				{
					UILogger.LogCommand(UICommand.Home);
					bool breachHappened = false;
					Action HomeAction = new Action(delegate
					{
						ExceptionHandler.ExecuteLogAndDisplayException(() =>
						{
							try
							{
								// The light curtain state is latched before the move so that
								// homing starts from the current reading.
								_instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
								_instrument.EstablishHome(false);
								// A breach is detected either from the last move result or from a
								// motion exception of type LightCurtainBreach. Any other exception
								// is left to ExecuteLogAndDisplayException.
								breachHappened = _instrument.LastMoveResult == MoveResult.LightCurtainBreachStoppedMove;
							}
							catch (SonoLabMotionException exc) when (exc.MotionControllerError == MotionErrorType.LightCurtainBreach)
							{
								breachHappened = true;
							}
						},
							_logger, "User canceled homing", LogAction.Error, ExceptionHandler.DontDisplayUserCancelledMotion, false, false);

						if (breachHappened)
						{
							StaticDialogBoxManager.ShowMessageNonModal("Motion Interrupted by Light Curtain Breach", "Unable to Home", MessageBoxImage.None);
							// Latched again after a breach to record the curtain state that
							// stopped the move.
							_instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
						}
					});
					// Wait blocks until the homing activity finishes, so login and water behaviour
					// in AfterStart run only after homing.
					CurrentActivityManager.BeginActivityAsync(ActivityType.EstablishHome, ActivityOrigin.UserUI, HomeAction).Wait();
				}
			}
		}

		void SwitchToClusterUser(string clusterUser)
		{
			// Failures here are only logged; startup carries on with the current user.
			if (!InstrumentConfiguration.IsClusterInstrument)
			{
				_logger.Error("Auto login can only be used when SonoLab is launch from the Cluster Manager.");
			}
			else
			{
				if (!_currentUserManager.SwitchUser(clusterUser))
				{
					_logger.Error("Could not Auto login user " + clusterUser + ".");
				}
			}
		}

		void OpenLoginViewIfLoginRequired()
		{
			// The login dialog opens only outside standalone, when login is required and nobody is
			// logged in yet.
			if (!InstrumentConfiguration.Taldarix_ManField_Standalone && _sonoLabSettingsRepository.LoginRequired && !this._currentUserManager.IsLoggedIn)
			{
				var loginVM = _container.Resolve<LoginViewModel>();
				StaticDialogBoxManager.ShowDialog(loginVM);
			}
		}

		public override void Shutdown()
		{
			// Guards against repeat calls, so the splash close and base shutdown run at most once
			// per shutdown.
			if (!IsShuttingDown)
			{
				CloseSplashScreen();
				base.Shutdown();
			}
		}

		/// <summary>
		/// Returns true to cancel exit. It asks only in standalone with mismatched board settings,
		/// and only Cancel keeps the app running.
		/// </summary>
		bool PromptToSaveParameters()
		{
			if (InstrumentConfiguration.Taldarix_ManField_Standalone && _instrumentStatus.BoardSettingsMismatch)
			{
				MessageBoxResult result = StaticDialogBoxManager.ShowMessage(
					"WARNING: Shutting down ManField without saving the updated board settings will disable SonoLab from running next time..\n\n" +
					"Click CANCEL to keep ManField running, then save the Board Settings in the Setup Tab\n" +
					"Click EXIT to close ManField",
					"Board Settings Not Saved",
					MessageBoxButton.OKCancel, MessageBoxImage.Warning, 0, MessageBoxResult.OK, "Exit");

				if (result == MessageBoxResult.Cancel)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true only when Cancel is pressed. Pressing Exit, or not showing the dialog at
		/// all, returns false.
		/// </summary>
		public bool PromptIfScheduleEnabled()
		{
			if (InstrumentConfiguration.Schedule_IsSupported && _scheduleRepository.ScheduleIsEnabled)
			{
				var res = StaticDialogBoxManager.ShowMessage(
				"Warning: Shutting down SonoLab will prevent scheduled events from occuring.\n\n" +
				"Click Exit to close SonoLab, or Cancel to keep SonoLab running",
				"Scheduler is enabled",
				MessageBoxButton.OKCancel, MessageBoxImage.Warning, 0, MessageBoxResult.OK, "Exit");
				if (res == MessageBoxResult.Cancel)
					return true;
			}
			return false;
		}

		public bool PromptIfPeriodicFillIsOff()
		{
			// Asks only when auto fill is supported, the off message is enabled and periodic fill
			// is off.
			if (InstrumentConfiguration.Water_AutoFillIsSupported && InstrumentConfiguration.Water_PeriodicFillShowOffMessage && !_scheduleRepository.PeriodicFillIsEnabled)
			{
				var res = StaticDialogBoxManager.ShowMessage(
				"Warning: Periodic Fill is OFF. It will be OFF next time Sonolab is started\n\n" +
				"Click Exit to close SonoLab, or Cancel to keep SonoLab running",
				"Periodic Fill is disabled.",
				MessageBoxButton.OKCancel, MessageBoxImage.Warning, 0, MessageBoxResult.OK, "Exit");
				if (res == MessageBoxResult.Cancel)
					return true;
			}
			return false;
		}

		/// <summary>
		/// After Exit, any running method is aborted and this thread polls every 100 ms with no
		/// timeout until the state stops executing. Abort exceptions are ignored, so that state
		/// change is the only way out of the loop.
		/// </summary>
		public bool PromptIfMethodRunning()
		{
			if (_instrumentStatus.CurrentMethodState.IsExecuting())
			{
				var res = StaticDialogBoxManager.ShowMessage(
				"A method is currently executing. Exiting SonoLab will abort the method.\n\n" +
				"Click Exit to abort the method and close SonoLab, or Cancel to keep SonoLab running",
				"Method is running",
				MessageBoxButton.OKCancel, MessageBoxImage.Warning, 0, MessageBoxResult.OK, "Exit");
				if (res == MessageBoxResult.Cancel)
					return true;

				UILogger.LogCommand(UICommand.AbortMethodUponExit);
				// Checked again because the method may have finished while the dialog was open.
				if (_instrumentStatus.CurrentMethodState.IsExecuting())
				{
					ExceptionHandler.ExecuteAndIgnoreAllExceptions(() => { _methodRunner.AbortMethod(false); }, true);
					while (_instrumentStatus.CurrentMethodState.IsExecuting())
					{
						Thread.Sleep(100);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true to keep running. Button 1 drains and uses DrainBath's answer, and button 3
		/// cancels. Any other choice exits, unless confirmation is configured, in which case the
		/// confirm dialog's button 1 (Cancel) keeps running. If the delegate throws, cancel keeps
		/// whatever value it had at that point.
		/// </summary>
		bool PromptToDrain()
		{
			bool cancel;
			// Asks only when the water scheme supports draining, the exit prompt is enabled and
			// acoustics are connected.
			if (InstrumentConfiguration.Instrument.GetWaterControlScheme().IsDrainSupported() && InstrumentConfiguration.Water_PromptToDrainWhenExiting && _instrumentStatus.AcousticsConnected)
			{
				cancel = false;
				ExceptionHandler.ExecuteLogAndDisplayException(new Action(delegate ()
				{
					var drainVM = new Common.UI.BigButtonsViewModel(MessageBoxImage.Question);
					drainVM.Title = "Drain Bath?";
					drainVM.Text1 = "Drain Bath &\nExit SonoLab";
					drainVM.Description1 = "Drains water bath then closes SonoLab";
					drainVM.BoldDescription1 = "This is the recommended shut down method";
					drainVM.Text2 = "Exit SonoLab";
					drainVM.Description2 = "Closes SonoLab without draining water bath";
					drainVM.BoldDescription2 = "It is not recommended to leave standing water\nin the bath for extended periods of time";
					drainVM.Text3 = "Cancel";
					drainVM.Description3 = "Closes this dialog prompt and returns to SonoLab";

					StaticDialogBoxManager.ShowDialog(drainVM);

					if (drainVM.SelectedButton == 1)
					{
						UILogger.LogCommand(UICommand.DrainUponExit);
						cancel = DrainBath();
					}
					else if (drainVM.SelectedButton == 3)
					{
						cancel = true;
					}
					else if (InstrumentConfiguration.Exiting_ConfirmExitWithoutDraining)
					{
						var confirmExitWithoutDraining = new Common.UI.BigButtonsViewModel(MessageBoxImage.Warning);
						confirmExitWithoutDraining.Title = "Confirm Exit Without Draining Bath";
						confirmExitWithoutDraining.Text1 = "Cancel";
						confirmExitWithoutDraining.Description1 = "Closes this dialog prompt and returns to SonoLab";
						confirmExitWithoutDraining.BoldDescription1 = "RECOMMENDED";
						confirmExitWithoutDraining.Text2 = "Exit SonoLab\nWithout Draining";
						confirmExitWithoutDraining.Description2 = "Closes SonoLab without draining water bath";
						confirmExitWithoutDraining.BoldDescription2 = "NOT RECOMMENDED\nThe instrument should not be left unattended\nin this state";
						StaticDialogBoxManager.ShowDialog(confirmExitWithoutDraining);
						if (confirmExitWithoutDraining.SelectedButton == 1)
						{
							cancel = true;
						}
					}
				}), _logger, "SonoLab Error");
				return cancel;
			}
			return false;
		}

		/// <summary>
		/// Returns true to keep running. A full waste reservoir asks whether to exit, and No
		/// cancels. The first drain error offers Retry or Exit, and a second error asks Yes/No.
		/// Without an error, only a false dialog result cancels; a null result lets the exit go on.
		/// </summary>
		bool DrainBath()
		{
			bool cancel = false;
			bool isRetry = false;
			// The same view model instance is shown again on each retry.
			var drain = _container.Resolve<DrainBathViewModel>();
			bool? success;
			do
			{
				success = StaticDialogBoxManager.ShowDialog(drain);
				if (InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported() && _instrumentStatus.WasteReservoirFull)
				{
					var result = StaticDialogBoxManager.ShowMessage(
						"The water waste reservoir is full. Empty it and retry drain.\n\n" +
						"Do you want to exit SonoLab?",
						"Waste Reservoir Full", MessageBoxButton.YesNo, MessageBoxImage.Question);			
					cancel = result == MessageBoxResult.No;
					break;
				}
				else
					if (drain.Exception != null)
				{
					if (isRetry)
					{
						var result = StaticDialogBoxManager.ShowMessage(
						"An error occurred while draining\n\n" +
						"Do you want to exit SonoLab?",
						"Error", MessageBoxButton.YesNo, MessageBoxImage.Question);
						cancel = result == MessageBoxResult.No;
						break;
					}
					else
					{
						// Yes (labelled Retry Drain) repeats the loop with isRetry set. Anything
						// else breaks with cancel still false, so the exit goes ahead.
						var result = StaticDialogBoxManager.ShowMessage("An error occurred while draining", "Error", MessageBoxButton.YesNo, MessageBoxImage.Warning,  0, MessageBoxResult.OK, "Retry Drain", "Exit SonoLab");
						if (result != MessageBoxResult.Yes)
							break;
						else
							isRetry = true;
					}
				}
				else
				{
					cancel = success == false;
					break;
				}
			}
			while (true);
			return cancel;
		}

		bool PromptToMoveToServicePosition()
		{
			bool cancel;
			// Offered only when a motion system exists, the service position is supported, the
			// prompt is enabled, motion is connected and home is established.
			if ((InstrumentConfiguration.Instrument.GetMotionSystem() != MotionSystem.None) && InstrumentConfiguration.Instrument_ServicePositionSupported && InstrumentConfiguration.Instrument_PromptToMoveToServiceWhenExiting && _instrumentStatus.MotionConnected.MotionSubsystemConnected() && _instrumentStatus.IsHomeEstablished)
			{
				cancel = false;
				ExceptionHandler.ExecuteLogAndDisplayException(new Action(delegate ()
				{
					MessageBoxResult result = StaticDialogBoxManager.ShowMessage(
					"To move to Service Position, click Move or wait for countdown\n\n" +
					"To skip move and exit, click Exit\n\n" +
					"To keep SonoLab running, click Cancel",
					"Move to Service Position?",
					MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk, 20, MessageBoxResult.Yes, "Move", "Exit");

					// Yes (labelled Move, also the default result passed in) moves to service and
					// lets the exit continue. No (labelled Exit) exits without moving, and Cancel
					// keeps running.
					if (result == MessageBoxResult.Yes)
					{
						UILogger.LogCommand(UICommand.MoveToService);
						_instrument.ExecuteMotion(() => _instrument.MoveTo(InstrumentLocation.Service), "Instrument230.MoveTo Service");
					}
					else if (result == MessageBoxResult.Cancel)
					{
						cancel = true;
					}
				}), _logger, "SonoLab Error");
				return cancel;
			}
			return false;
		}


		bool PromptToShutdownWindows()
		{
			// Applies only to instruments with an embedded computer; otherwise the exit goes
			// ahead.
			if (!InstrumentConfiguration.Instrument_HasEmbeddedComputer)
				return false;

			bool cancel = false;
			var powerOffVM = new Common.UI.BigButtonsViewModel(MessageBoxImage.Question);
			powerOffVM.Title = "Power Off Computer?";
			powerOffVM.Text1 = "Exit SonoLab &\nPower Off Computer";
			powerOffVM.Description1 = "Closes SonoLab then powers off computer\nAfter computer is off, turn off instrument power switch";
			powerOffVM.BoldDescription1 = "All computer applications will be forced closed";
			powerOffVM.Text2 = "Exit SonoLab";
			powerOffVM.Description2 = "Closes SonoLab and leaves computer running";
			powerOffVM.Text3 = "Cancel";
			powerOffVM.Description3 = "Closes this dialog prompt and returns to SonoLab";
			StaticDialogBoxManager.ShowDialog(powerOffVM);
			// Button 1 shows a second message. Cancel there keeps running, and any other result
			// starts the Windows shutdown while this method returns false so the exit continues.
			// Button 3 cancels, and any other choice exits without powering off.
			if (powerOffVM.SelectedButton == 1)
			{
				MessageBoxResult result = StaticDialogBoxManager.ShowMessage(
					"Seconds before SonoLab exits and computer powers off", "Computer Powering Off",
					MessageBoxButton.OKCancel, MessageBoxImage.None, 10, MessageBoxResult.No, "Shutdown Now");
				if (result == MessageBoxResult.Cancel)
				{
					cancel = true;
				}
				else
				{
					SystemHelpers.ShutdownWindows();
				}
			}
			else if (powerOffVM.SelectedButton == 3)
			{
				cancel = true;
			}
			return cancel;
		}
		

		public bool CancelShutdown()
		{
			// In standalone, only mismatched board settings prompt. With matching settings it
			// returns false and leaves IsClosing unchanged.
			if (InstrumentConfiguration.Taldarix_ManField_Standalone)
			{
				if (_instrumentStatus.BoardSettingsMismatch)
				{
					UILogger.LogCommand(UICommand.ShutdownAttempt);
					bool cancel = PromptToSaveParameters();
					IsClosing = !cancel;
					return cancel;
				}
				else
				{
					return false;
				}
			}
			else
			{	
				
				// IsClosing is true while the prompts run. QuickShutdown returns right after this,
				// skipping every prompt.
				IsClosing = true;
				bool cancel = false;
				if (InstrumentConfiguration.Taldarix_QuickShutdown)
					return cancel;
				try
				{
					// Prompts run in this order, and the first that returns true stops the chain.
					// A method may already have been aborted before a later prompt cancels the
					// exit.
					if (PromptIfMethodRunning())
						cancel = true;
					else if (PromptIfScheduleEnabled())
						cancel = true;
					else if (PromptIfPeriodicFillIsOff())
						cancel = true;
					else if (PromptToDrain())
						cancel = true;
					else if (PromptToMoveToServicePosition())
						cancel = true;
					else if (PromptToShutdownWindows())
						cancel = true;
				}
				finally {
					// Runs even if a prompt throws. In that case cancel is still false, so
					// IsClosing stays true.
					IsClosing = !cancel;
				}

				// The attempt is logged only when exit was cancelled.
				if (cancel)
				{
					UILogger.LogCommand(UICommand.ShutdownAttempt);
				}
				return cancel;
			}
		}


		void HandleBeforeShowDialog(IDialogViewModel dlg)
		{
			CloseSplashScreen();
			// Disposing the token means only the first dialog after the splash was created
			// triggers this close.
			_beforeDialogSubscriptionToken?.Dispose();
		}


		protected override void ShowSplashScreen()
		{
			if (!UIHelpers.ShowUI || SuppressSplashScreen)
				return;

			// A new BeforeShowDialog subscription is made each time a splash is created, including
			// after an earlier one was closed.
			if (_splashScreen == null)
			{
				_beforeDialogSubscriptionToken = _eventAggregator.GetEvent<BeforeShowDialog>().Subscribe(HandleBeforeShowDialog);
				var viewModel = new SplashScreenViewModel(this);
				_splashScreen = StaticDialogBoxManager.ShowWindow("Initialization in progress...", viewModel, noFrame: false);
			}
			else
			{
				_splashScreen.Show();
			}
		}

		protected override void HideSplashScreen()
		{
			if (_splashScreen != null)
			{
				// Queued asynchronously on the UI thread with exceptions ignored. The
				// null-conditional guards against the field having been cleared before the queued
				// action runs.
				ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
				{
					UIHelpers.InvokeAsync(() =>
					{
						StartupMessageHelper.SetStartupMessage("", null);
						_splashScreen?.Hide();
					});
				}, true);
			}
		}

		protected override void CloseSplashScreen()
		{
			if (_splashScreen != null)
			{
				// The field is nulled only inside the queued action, so a ShowSplashScreen call
				// made before the action runs still finds the old window and only re-shows it.
				ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
				{
					UIHelpers.InvokeAsync(() =>
					{
						StartupMessageHelper.SetStartupMessage("", null);
						_splashScreen?.Close();
						_splashScreen = null;
					});
				}, true);
			}
		}

		void HandleStatusHomingInProgressChange(bool isHoming)
		{
			// When homing starts, any encoder warning is closed synchronously. The homing dialog
			// is queued with InvokeAsync, so this handler returns without waiting for the modal.
			if (isHoming)
			{
				UIHelpers.Invoke(() =>
				{
					_encoderOutOfToleranceWindow?.Close();
				});
				HomingDialogViewModel homingDialogVM = new HomingDialogViewModel(_instrument);
				UIHelpers.InvokeAsync(() =>
				{
					StaticDialogBoxManager.ShowDialog(homingDialogVM);
				});
			}
			else
			{
				// When homing ends, a non-modal warning lists the out-of-tolerance axes. It is
				// skipped while the light curtain is crossed.
				if (_instrumentStatus.EncoderStates.HasAxisOutOfTolerance() && !_instrumentStatus.LightCurtainCrossed)
				{
					_encoderOutOfToleranceWindow = StaticDialogBoxManager.ShowMessageNonModal(
						"An issue with the motion system encoders has been detected." + Environment.NewLine +
						"The encoders of the following axes are out of tolerance and have been disabled: " + _instrumentStatus.EncoderStates.GetAxesOutOfTolerance() + Environment.NewLine + Environment.NewLine +
						"The instrument can be used, but please contact Taldarix Service to address the issue.",
						"Motion System Warning", MessageBoxImage.Warning);
				}
			}
		}

		private void HandleMethodStateChanged(MethodState methodState)
		{
			_isMethodRunning = methodState.IsExecuting();
		}

		void HandleStatusAcousticsConnectedChange(bool isConnected)
		{
			// Only on 230-type instruments outside shutdown. The critical flag is set whether or
			// not a method is running, but the message is logged and shown only when no method is
			// executing.
			if (!isConnected && InstrumentConfiguration.Instrument.Is230Type() && !IsShuttingDown)
			{
				_instrumentStatus.CriticalError = true;
				if (!_isMethodRunning)
				{
					String criticalErrorMsg = _instrument.CreateCriticalErrorMessage("");
					_logger.Error(criticalErrorMsg);
					UIHelpers.InvokeAsync(() =>
					{
						StaticDialogBoxManager.ShowMessage(criticalErrorMsg,
									"Critical Error", MessageBoxButton.OK, MessageBoxImage.Stop, 0, MessageBoxResult.OK);
					});
				}
            }
        }
	}
}
