/*
 * Turns each remote API request into an instrument operation and returns a Reply that carries a
 * status code. HandleRequest times the call, and HandleRequestImpl runs a fixed series of checks:
 * a null or unknown request, a critical error, a missing remote connection, a method that is
 * executing, and an activity that is already running. Each check either refuses the request with a
 * status code or passes it to ExecuteRequest. ExecuteRequest maps the request type to a handler,
 * and arguments are parsed through RequestArgParser first. The ReplyHandler and RequestArgParser
 * share the current Request, which is set at the start of each call. Most handlers catch their
 * exceptions and turn them into error replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;
using MethodState = Taldarix.Common.Interfaces.MethodState;
using MoveResult = Taldarix.Common.Interfaces.MoveResult;
using Taldarix.SonoLab.MethodManager;
using Taldarix.SonoLab.Scheduler;
using Prism.Events;
using Unity;

namespace Taldarix.SonoLab.APIServer
{
	public class RequestHandler : IRequestHandler
    {
        /// <summary>
        /// Logger shared by every handler in this class; ExcessiveDurationHelper and
        /// ExceptionHandler are also given it.
        /// </summary>
        private readonly ILogger _logger = LoggerManager.GetLogger();
		private readonly IInstrument _instrument;
		private readonly IInstrumentStatus _instrumentStatus;
		private readonly IMethodRepository _methodRepository;
        private readonly IMethodRunner _methodRunner;
	    private readonly ICurrentMethodManager _currentMethodManager;
	    private readonly IHandheldRFIDManager _handheldRFIDManager;
		private readonly IRemoteApi _remoteApi;
		private readonly IScheduleRepository _scheduleRepository;
		private readonly IDeviceStatusManager _deviceStatusManager;
		private readonly IWaterControlCommands _waterControlCommands;
	    /// <summary>
	    /// Used only to publish the cluster schedule change and handheld RFID capture events from
	    /// Execute sub-commands.
	    /// </summary>
	    private IEventAggregator _eventAggregator;
        /// <summary>
        /// Builds every Reply. It holds the current Request, so it must be updated before any reply
        /// is created for a new request.
        /// </summary>
        private ReplyHandler _replyHandler;
        /// <summary>
        /// Parses request arguments. Each TryParse call returns an error Reply when parsing fails,
        /// or null when it succeeds, and callers chain it with ?? to the handler.
        /// </summary>
        private RequestArgParser _requestArgParser;
        /// <summary>
        /// Guards the branch that checks for a running activity and may start a new one. Without
        /// it, two callers could both see no activity and both start one.
        /// </summary>
        private object _lock = new object();

		public RequestHandler(IInstrument instrument,
			IInstrumentStatus instrumentStatus,
			IMethodRepository methodRepository,
			IMethodRunner methodRunner, 
            ICurrentMethodManager currentMethodManager, 
            IHandheldRFIDManager handheldRFIDManager,
            IRemoteApi remoteApi,
			IScheduleRepository scheduleRepository,
			IDeviceStatusManager deviceStatusManager,
			IWaterControlCommands waterControlCommands,
            IEventAggregator eventAggregator,
            IUnityContainer container)
		{
			_instrument = instrument;
			_instrumentStatus = instrumentStatus;
			_methodRepository = methodRepository;
			_methodRunner = methodRunner;
		    _currentMethodManager = currentMethodManager;
		    _handheldRFIDManager = handheldRFIDManager;
		    _remoteApi = remoteApi;
			_scheduleRepository = scheduleRepository;
			_deviceStatusManager = deviceStatusManager;
			_waterControlCommands = waterControlCommands;
		    _eventAggregator = eventAggregator;

            // The ReplyHandler comes from the container, not from the constructor list. It is then
            // passed to the argument parser, so parse errors are built by the same instance that
            // builds the other replies.
            _replyHandler = container.Resolve<ReplyHandler>();
            _requestArgParser = new RequestArgParser(_replyHandler, currentMethodManager);
        }

		/// <summary>
		/// Public entry point. ExcessiveDurationHelper runs the real work and logs under this name
		/// when the call takes too long; the reply is returned to the caller.
		/// </summary>
		public Reply HandleRequest(Request request)
		{
            return ExcessiveDurationHelper.LogIfExcessiveDuration(() => HandleRequestImpl(request), "RequestHandler.HandleRequest", _logger); // 10 sec limit
        }

		/// <summary>
		/// The order of the checks decides which error a client sees. For example, a RunMethod
		/// request sent while a critical error is present and the API is not connected gets
		/// CriticalErrorPresent, not InstrumentNotInRemoteMode. Any exception thrown in here
		/// becomes an error reply in the catch below.
		/// </summary>
		private Reply HandleRequestImpl(Request request)
		{
			try
			{
				// Both helpers get the request first, even when it is null. Replies built below,
				// including the catch's reply, then refer to this request and not to the previous
				// one.
				_replyHandler.Request = request;
				_requestArgParser.Request = request;
				Reply reply = null;

				if (request == null)
				{
					reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_IllegalCommandFormat);
				}
			    else
				{
                    var requestType = request.ParseRequestType();

				    // A critical error blocks every request type whose CanRunWithCriticalError is
				    // false. This check runs before the type is validated and before the
				    // connection state is checked.
				    if (_instrumentStatus.CriticalError && !requestType.CanRunWithCriticalError())
				    {
				        reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_CriticalErrorPresent);
				    }
				    else if (requestType == RequestType.unknown)
                    {
                        reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_IllegalCommandFormat);
                    }
                    else if (!_remoteApi.IsConnected)
                    {
                        switch (requestType)
                        {
                            // These commands will execute when API is not remote controlled.
                            case RequestType.Connect:

                                reply = ExecuteRequest(requestType, request);
                                break;

                            // These commands will not execute when API is not remote controlled.
                            default:

                                reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_InstrumentNotInRemoteMode);
                                break;
                        }
					}
					else if (requestType == RequestType.GetDeviceStatus)
					{
						// Once connected, a device status query is answered here directly. It
						// skips the executing-method and running-activity checks below.
						reply = GetDeviceStatus();
					}
					else if (_instrumentStatus.CurrentMethodState.IsExecuting())
					{
						// handle these commands specially since not all 'Run' state activities can be interrupted
						switch (requestType)
						{
							case RequestType.PauseMethods:
							case RequestType.AbortMethods:
							case RequestType.ResumeMethods:

								// method is waiting for user to fill the bath or drain the bath
								if (_instrumentStatus.CurrentMethodState == MethodState.WaitingForManualFill)
								{
									// The error code follows the request. For example,
									// ResumeMethods during WaitingForManualFill yields
									// ResumeMethodError with the text "Waiting for manual fill",
									// and AbortMethods yields AbortMethodError.
									var errorStatusCode = 
                                        requestType == RequestType.ResumeMethods ? StatusCode.ReplyError_ResumeMethodError :
	                                        requestType == RequestType.PauseMethods ? StatusCode.ReplyError_PauseMethodError :
													StatusCode.ReplyError_AbortMethodError;
									reply = _replyHandler.CreateErrorReply(errorStatusCode, "Waiting for manual fill");
								}
								else
								{
									reply = ExecuteRequest(requestType, request);
								}
								break;

							default:

								// These types are let through while a method executes. Any other
								// type is logged as a warning and refused with ActivityInProgress,
								// using the formatted message as the reply text.
								switch (requestType)
								{
									case RequestType.Connect:
									case RequestType.Disconnect:
									case RequestType.GetDeviceStatus:
									case RequestType.GetMethodsList:
									case RequestType.OverrideDegas:
									case RequestType.OverrideTemp:
									case RequestType.LightControl:
									case RequestType.SetAutoFillEnable:
									case RequestType.SetScheduleEnable:
									case RequestType.Execute:
                                        reply = ExecuteRequest(requestType, request);
										break;

									default:

										var message = string.Format("Unhandled request, Message={0}, RequestType={1}", StatusCode.ReplyError_ActivityInProgress.ToDescription(), requestType);
		                                _logger.Warn(message);
		                                
										reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_ActivityInProgress, message);
										break;
								}
								break;
						}
					}
					else
					{
						// The lock is held through the whole check-and-execute sequence, including
						// the unbounded wait below. A second request waits here until this one
						// finishes.
						lock (_lock)
						{
							if (CurrentActivityManager.IsActivityRunning())
							{
								// Only request types that start an activity compete with a running
								// one. Other types run alongside it through the else branch below.
								if (WillBeginActivity(requestType))
								{
									// An automatic activity gives way to the API request. It is
									// aborted, and the lock stays held until the activity ends,
									// because long.MaxValue sets no practical timeout.
									if (CurrentActivityManager.IsAutomaticActivityRunning())
									{
										// abort the current activity
										CurrentActivityManager.AbortActivity();
										CurrentActivityManager.WaitUntilActivityEnds(long.MaxValue);
										reply = ExecuteRequest(requestType, request);
									}
									else
									{
										// A non-automatic activity is not interrupted. A motion
										// activity gives InMotion, a water level change gives
										// InWaterLevelChange, and any other type gives
										// ServerFault. The activity type is added to the message.
										var statusCode = CurrentActivityManager.CurrentActivity.Type.IsMotionActivity() ? StatusCode.ReplyError_InMotion :
											CurrentActivityManager.CurrentActivity.Type.IsWaterLevelChangeActivity() ? StatusCode.ReplyError_InWaterLevelChange : 
											StatusCode.ReplyError_ServerFault;

										reply = _replyHandler.CreateErrorReply(statusCode, string.Format("Current activity is {0}", CurrentActivityManager.CurrentActivity.Type));
									}
								}
								else
								{
									reply = ExecuteRequest(requestType, request);
								}
							}
							else
							{
								reply = ExecuteRequest(requestType, request);
							}
						}
					}
				}

				// Every branch above is meant to set reply. A null reply here becomes an
				// exception, and the catch below turns that exception into an error reply.
				if (reply == null)
					throw new SonoLabInvalidStateException("Request wasn't handled");

				return reply;
			}
			catch (Exception ex)
			{
                ExceptionHandler.LogException(ex, _logger);
				// An empty exception message is passed on as null, so the reply then carries no
				// message text. Every exception reaching this catch gets the ScheduleUpdateError
				// status code.
				var exceptionMessage = string.IsNullOrEmpty(ex.Message) ? null : ex.Message;
				return _replyHandler.CreateErrorReply(StatusCode.ReplyError_ScheduleUpdateError, exceptionMessage);
			}
		}

		/// <summary>
		/// Lists the request types that start an instrument activity: motion requests, water-level
		/// change requests, LoadMethod and RunMethod. Only these are checked against a running
		/// activity.
		/// </summary>
		private bool WillBeginActivity(RequestType requestType)
		{
			return requestType.IsMotionRequest() ||
					requestType.IsWaterLevelChangeRequest() ||
					requestType == RequestType.LoadMethod ||
					requestType == RequestType.RunMethod;
		}

        /// <summary>
        /// Maps a request type that has already passed the checks to its handler. Handlers with a
        /// boolean argument return the parser's error reply when the argument can't be parsed.
        /// </summary>
        private Reply ExecuteRequest(RequestType requestType, Request request)
		{
            // On every dispatched request, the current light curtain state is copied into the
            // latched flag before the handler runs.
            _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;

			switch (requestType)
			{
				case RequestType.Connect:
				{
					return Connect(request.Args);
				}
				case RequestType.Disconnect:
				{
					return Disconnect();
				}
				case RequestType.GetDeviceStatus:
				{
					return GetDeviceStatus();
				}
				case RequestType.GetMethodsList:
				{
					return GetMethodsList();
				}
				case RequestType.LoadMethod:
				{
				    return LoadMethod(request);
				}
                case RequestType.RunMethod:
                {
                    return RunMethod(request);
                }
                case RequestType.PauseMethods:
				{
					return PauseMethod();
				}
				case RequestType.ResumeMethods:
				{
					return ResumeMethod();
				}
				case RequestType.AbortMethods:
				{
					return AbortMethod();
				}
                case RequestType.OverrideDegas:
                {
                    // The ?? operator runs OverrideDegas only when TryParseBoolean returns null,
                    // which means the argument parsed. Otherwise the parser's error reply is
                    // returned.
                    return _requestArgParser.TryParseBoolean(out var overrideDegas) ?? OverrideDegas(overrideDegas);
                }
                case RequestType.OverrideTemp:
                {
                    return _requestArgParser.TryParseBoolean(out var overrideTemp) ?? OverrideTemp(overrideTemp);
                }
                case RequestType.DegasPumpControl:
                {
                    return _requestArgParser.TryParseBoolean(out var isDegasOn) ?? DegasPumpControl(isDegasOn);
                }
				case RequestType.LightControl:
				{
                    return _requestArgParser.TryParseBoolean(out var isLightOn) ?? LightControl(isLightOn);
				}
				case RequestType.CoverControl:
				{
					return CoverControl();
				}
				case RequestType.MoveHome:
				{
					return MoveHome();
				}
				case RequestType.MoveToRestPosition:
				{
					// Each position request maps to one InstrumentLocation: rest maps to Center,
					// carousel maps to RFIDScan, and process maps to Start.
					return MoveToInstrumentLocation(InstrumentLocation.Center);
				}
				case RequestType.MoveToLoadPosition:
				{
                    return MoveToInstrumentLocation(InstrumentLocation.Load);
				}
				case RequestType.MoveToServicePosition:
				{
                    // A service position move is attempted only when the configuration allows it.
                    // Otherwise the reply is a motion error with UnsupportedInstrumentLocation.
                    return InstrumentConfiguration.Instrument_ServicePositionSupported ? 
                        MoveToInstrumentLocation(InstrumentLocation.Service) : _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_UnsupportedInstrumentLocation);
				}
				case RequestType.MoveToCarouselPosition:
				{
					return MoveToInstrumentLocation(InstrumentLocation.RFIDScan);
				}
				case RequestType.MoveToProcessPosition:
				{
					// Moving to the process position needs a selected method. Without one, the
					// reply is a motion error with NoMethodSelected.
					if (_currentMethodManager.CurrentMethod == null)
					{
                        return _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_NoMethodSelected);
					}

					return MoveToInstrumentLocation(InstrumentLocation.Start);
				}
				case RequestType.AdjustWaterLevel:
				{
					// The checks run in this order: a temperature-only scheme, no autofill
					// support, the water state can't change, and then the reservoir state. The
					// first one that fails decides the error code.
					if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.TemperatureOnly) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);

					if (!InstrumentConfiguration.Water_AutoFillIsSupported) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction, "The instrument is not configured for autofill.");

                    if (_instrument.CanChangeWaterState())
					{
						var reservoirsSupported = InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported();
						// Reservoir state counts only when the scheme supports supply and waste
						// reservoirs. For example, with reservoirs supported, a full waste
						// reservoir also returns ReservoirEmpty, even if the supply is fine.
						return ((!reservoirsSupported || !_instrumentStatus.SupplyReservoirEmpty) && (!reservoirsSupported || !_instrumentStatus.WasteReservoirFull)) ?	
	                        AdjustWaterLevel() : _replyHandler.CreateErrorReply(StatusCode.ReplyError_ReservoirEmpty);
					}

                    // CanChangeWaterState is false here, and that case is reported as a water
                    // level change in progress.
                    return _replyHandler.CreateErrorReply(StatusCode.ReplyError_InWaterLevelChange);
				}
				case RequestType.StopWater:
				{
					if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.TemperatureOnly) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);
					if (_instrument.CanChangeWaterState())
					{
                        return StopWater();
					}
					return _replyHandler.CreateErrorReply(StatusCode.ReplyError_InWaterLevelChange);
				}
				case RequestType.CirculateBath:
				{
					if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.TemperatureOnly) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);
					if (_instrument.CanChangeWaterState())
					{
                        return CirculateWater();
					}
					return _replyHandler.CreateErrorReply(StatusCode.ReplyError_InWaterLevelChange);
				}
				case RequestType.DrainBath:
				{
					// Draining needs a scheme that is not temperature-only and that supports
					// drain. It also needs the water state to be changeable.
					if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.TemperatureOnly) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);
					if (!InstrumentConfiguration.Instrument.GetWaterControlScheme().IsDrainSupported()) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction, "Drain not supported on this instrument.");

					if (_instrument.CanChangeWaterState())
					{
						// Only a full waste reservoir blocks a drain, and only on schemes that
						// have reservoirs. The supply level is not checked here.
						return (!InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported() || !_instrumentStatus.WasteReservoirFull) ? DrainWater() : _replyHandler.CreateErrorReply(StatusCode.ReplyError_ReservoirFull);
					}
					return _replyHandler.CreateErrorReply(StatusCode.ReplyError_InWaterLevelChange);
				}
				case RequestType.SetAutoFillEnable:
				{
					if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.TemperatureOnly) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);
					// Autofill and schedule enabling are refused on temperature-only schemes
					// before the boolean argument is parsed.
					return _requestArgParser.TryParseBoolean(out var isEnabled) ?? AutoFillEnabled(isEnabled);
				}
				case RequestType.SetScheduleEnable:
				{
					if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.TemperatureOnly) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);
					return _requestArgParser.TryParseBoolean(out var isEnabled) ?? ScheduleEnabled(isEnabled);
				}
                case RequestType.Execute:
                {
                    // Execute requests carry a sub-command name in their first argument and are
                    // parsed separately.
                    return ExecuteExecuteRequestType(request);
                }
				case RequestType.DownholderControl:
				{
					// Downholder support is checked before the water scheme. On a temperature-only
					// instrument without a downholder, the reply is therefore BadRequestSyntax,
					// not UnsupportedInstrumentFunction.
					if (!InstrumentConfiguration.Downholder_IsSupported) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_BadRequestSyntax, "Downholder not supported on this instrument");
					if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.TemperatureOnly) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);
					return _requestArgParser.TryParseBoolean(out var isDownholderControlOn) ?? DownholderControl(isDownholderControlOn);
				}
				case RequestType.GetDownholderIsOpen:
				{
					if (!InstrumentConfiguration.Downholder_IsSupported) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_BadRequestSyntax, "Downholder not supported on this instrument");
					if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.TemperatureOnly) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);
					return GetDownholderIsOpen();
				}
				case RequestType.GetDownholderIsPlatePresent:
				{
					if (!InstrumentConfiguration.Downholder_IsSupported) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_BadRequestSyntax, "Downholder not supported on this instrument");
					if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.TemperatureOnly) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);
					return GetDownholderIsPlatePresent();
				}
				default:
				{
					// Request types that reach this method without a case here are answered with
					// BadRequestSyntax.
					return _replyHandler.CreateErrorReply(StatusCode.ReplyError_BadRequestSyntax);
				}
			}
		}

		/// <summary>
		/// The first argument is logged as the client version. No arguments give "&lt;not
		/// provided&gt;", and a null first element gives "&lt;null&gt;". The reply is success in
		/// every case.
		/// </summary>
		public Reply Connect(string[] args) 
		{
			var version = "<not provided>";
			if (args != null && args.Length != 0)
			{
				version = args[0] ?? "<null>";
			}
			_logger.Info("API connected version=" + version);
			return _replyHandler.CreateSuccessReply();
		}

		public Reply Disconnect()
		{
			return _replyHandler.CreateSuccessReply();
		}

		/// <summary>
		/// Success depends only on AcousticsConnected, and nothing is passed to the success reply.
		/// </summary>
		public Reply GetDeviceStatus()
		{
			if (!_instrumentStatus.AcousticsConnected)
				return _replyHandler.CreateErrorReply(StatusCode.ReplyError_NoApiConnection);

			return _replyHandler.CreateSuccessReply();
		}
        public Reply DegasPumpControl(bool isDegasOn)
        {
            try
            {
                // Degas support is checked before the pump is switched.
                // UnsupportedOperationException from the instrument is reported separately from
                // other failures.
                if (!InstrumentConfiguration.Instrument.SupportsDegas()) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);

                _instrument.DegasPumpOn = isDegasOn;
                return _replyHandler.CreateSuccessReply();
            }
            catch (UnsupportedOperationException ex)
            {
                return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction, ex);
            }
            catch (Exception ex)
            {
                return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_DegasPumpError, ex);
            }
        }

		public Reply OverrideDegas(bool overrideDegas)
		{
			try
			{
				// The override flag is stored only on instruments that support degas.
				if (!InstrumentConfiguration.Instrument.SupportsDegas()) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);
				_instrumentStatus.OverrideDegas = overrideDegas;
				return _replyHandler.CreateSuccessReply();
			}
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_OverrideDegasError, ex);
			}
		}

		public Reply OverrideTemp(bool overrideTemp)
		{
			try
			{
				// No configuration check is made here; the flag is stored on the instrument status
				// directly.
				_instrumentStatus.OverrideTemp = overrideTemp;
				return _replyHandler.CreateSuccessReply();
			}
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_OverrideTempError, ex);
			}
		}

        public Reply LightControl(bool isLightOn)
		{
			try
			{
				// Switches the instrument light. UnsupportedOperationException and other
				// exceptions map to different status codes.
				_instrument.Light = isLightOn;
				return _replyHandler.CreateSuccessReply();
			}
            catch (UnsupportedOperationException ex)
            {
                return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction, ex);
            }
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_LightControlError, ex);
			}
		}

		/// <summary>
		/// The argument is parsed only on instruments whose cover can be opened remotely. Otherwise
		/// the reply is UnsupportedCommand, whatever the argument is.
		/// </summary>
		public Reply CoverControl()
		{
		    if (InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable())
		    {
                return _requestArgParser.TryParseBoolean(out var isCoverOpen) ?? CoverControl(isCoverOpen);
		    }
		    return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedCommand);
        }

	    public Reply CoverControl(bool isCoverOpen)
	    {
	        Reply reply;
	        try
	        {
	            // The cover change runs inside ExecuteMotion, labelled with this class and method
	            // name.
	            _instrument.ExecuteMotion(() => { _instrument.CoverOpen = isCoverOpen; }, $"{nameof(RequestHandler)}.{nameof(CoverControl)}");
	            reply = _replyHandler.CreateSuccessReply();
            }
	        catch (Exception ex)
	        {
	            // On failure, openability is checked again to choose the reply. A remotely
	            // openable cover logs the failure as CoverControlError; otherwise the reply is
	            // UnsupportedCommand and nothing is logged.
	            reply = InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable() ? _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_CoverControlError, ex) : _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedCommand);
            }
	        return reply;
	    }

		public Reply GetMethodsList()
		{
			try
			{
				// Method names are copied into an array before the reply is built.
				var methodNames = _methodRepository.GetMethodNames().ToArray();
				return _replyHandler.CreateSuccessReply(methodNames);
			}
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_GetMethodsError, ex);
			}
		}

	    /// <summary>
	    /// Request form of LoadMethod. It refuses while a method executes. No arguments clear the
	    /// selection; otherwise the first argument is parsed as the method name.
	    /// </summary>
	    private Reply LoadMethod(Request request)
	    {
	        Reply reply;
	        if (_instrumentStatus.CurrentMethodState.IsExecuting())
	        {
	            reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_SetMethodWhenMethodRunning);
	        }
	        else
	        {
                // Args is read without a null check, so this path expects the request to carry an
                // argument array.
                if (request.Args.Length == 0)
                {
                    reply = ClearMethod();
                }
	            else
	            {
	                reply = _requestArgParser.TryParseString(out var methodName, false) ?? LoadMethod(methodName);
	            }
            }
	        return reply;
	    }

		/// <summary>
		/// A null or empty name clears the selection, just like sending no arguments. A name not in
		/// the repository gives MethodDoesNotExist.
		/// </summary>
		public Reply LoadMethod(string methodName)
		{
			Reply reply;
		    if (string.IsNullOrEmpty(methodName))
		    {
		        reply = ClearMethod();
		    }
		    else
		    {
		        try
		        {
		            if (_methodRepository.Exists(methodName))
		            {
		                var validationResult = MethodValidationResult.NoError;
		                // The name is set inside a SelectMethod activity, and the lambda stores
		                // the validation result. validationResult starts as NoError and is read
		                // after BeginActivity returns.
		                CurrentActivityManager.BeginActivity(ActivityType.SelectMethod, ActivityOrigin.API, () => { validationResult = _currentMethodManager.SetCurrentMethodName(methodName, actionSource: ActionSource.API); });
		                if (validationResult.IsLoadableMethod())
		                {
		                    reply = _replyHandler.CreateSuccessReply();
		                }
		                else
                        {
                            reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_MethodDoesNotMatchConfiguration, validationResult.ToDescription());
                        }
		            }
		            else
		            {
		                reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_MethodDoesNotExist);
		            }
                }
		        catch (Exception ex)
		        {
		            // Any exception while loading is reported with the same code as a failed
		            // validation.
		            reply = _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_MethodDoesNotMatchConfiguration, ex);
		        }
            }
		    return reply;
		}

        public Reply ClearMethod()
		{
		    Reply reply;
		    try
		    {
                // A null method name clears the selection, inside the same SelectMethod activity
                // type that loading uses.
                CurrentActivityManager.BeginActivity(ActivityType.SelectMethod, ActivityOrigin.API, () => _currentMethodManager.SetCurrentMethodName(null, actionSource: ActionSource.API));
    		    reply = _replyHandler.CreateSuccessReply();
    		}
            catch (Exception ex)
		    {
		        reply = _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_ServerFault, ex);
		    }
		    return reply;
		}

		/// <summary>
		/// The checks run in this order: consumable-based selection, barcoding on, no method,
		/// handheld needed, method executing, invalid validation result. The first check that fails
		/// decides the error. For example, with barcoding on and no method loaded, the reply is
		/// ReaderInUse.
		/// </summary>
		private Reply RunMethod(Request request = null)
		{
		    Reply reply;

		    if (_instrumentStatus.ConsumableBasedMethodSelection)
		    {
		        reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_BadRequestState);
		    }
            else if (_instrumentStatus.IsBarcodingOn)
		    {
		        reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_ReaderInUse);
		    }
            else if (_currentMethodManager.CurrentMethod == null)
		    {
                reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_NoMethodSelected);
		    }
		    else if (_handheldRFIDManager.UsingHandheld && ((Method)_currentMethodManager.CurrentMethod).RequiresHandheldRFID())
		    {
                reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_HandheldNeededButNotActive);
            }
			else if (_instrumentStatus.CurrentMethodState.IsExecuting())
			{
				return _replyHandler.CreateErrorReply(StatusCode.ReplyError_SetMethodWhenMethodRunning);
			}
			else if(!_currentMethodManager.MethodValidationResult.IsValid())
			{
				return _replyHandler.CreateErrorReply(StatusCode.ReplyError_MethodIsNotValid, _currentMethodManager.MethodValidationResult.ToDescription());
			}
            else if (request == null || request.Args.Length == 0)
            {
                return RunMethod(positions: null);
            }
		    else
		    {
		        var parseMethodPositionsReply = _requestArgParser.TryParseMethodPositions(out var positions) ?? RunMethod(positions);
		        return parseMethodPositionsReply;
		    }
            return reply;
		}

        /// <summary>
        /// Runs the current method inside a RunMethod activity. Consumable-based selection is
        /// checked again here, because this overload is public and can be called directly.
        /// </summary>
        public Reply RunMethod(List<HolderPosition> positions = null)
        {
            Reply reply;
		    if (_instrumentStatus.ConsumableBasedMethodSelection) reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_BadRequestState);
		    else
            {
                try
                {
                    CurrentActivityManager.BeginActivity(ActivityType.RunMethod, ActivityOrigin.API, () => _methodRunner.RunMethod( positions ));
                    reply = _replyHandler.CreateSuccessReply();
                }
                catch (SonoLabNoAFAException)
                {
                    reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_MethodCantRunNoAFA);
                }
                catch (Exception ex) when (ex.IsExceptionOrAggregateExceptionOfType<SonoLabRFIDNotSupportedException>())
                {
                    reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_ActivateHandheldReaderInvalid);
                }
                catch (Exception ex) when (ExceptionHelpers.GetExceptionOrAggregateExceptionOfType<SonoLabMethodValidationException>(ex) is SonoLabMethodValidationException validationEx)
                {
                    reply = _replyHandler.CreateErrorReply(StatusCode.ReplyError_MethodIsNotValid, validationEx.MethodValidationResult.ToDescription());
                }
                catch (Exception ex)
                {
					// Any other failure is logged. When the water level sensor is flagged bad, it
					// is reported as a bad level sensor at process start rather than as a general
					// run failure.
					if (_instrumentStatus.BadWaterLevelSensor)
					{
						reply = _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_BadLevelSensorOnProcessStart, ex);
                    }
					else
					{
                        reply = _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_CouldNotRunMethod, ex);
					}
                }
            }
		    return reply;
		}

		public Reply PauseMethod()
		{
			try
			{
				// The method runner is asked to pause only when the current state allows it.
				// Otherwise the reply is CantChangeMethodState.
				if (_instrumentStatus.CurrentMethodState.CanBePaused())
				{
					_methodRunner.PauseMethod(true);
					return _replyHandler.CreateSuccessReply();
				}
				return _replyHandler.CreateErrorReply(StatusCode.ReplyError_CantChangeMethodState);
			}
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_PauseMethodError, ex);
			}
		}

		public Reply ResumeMethod()
		{
			try
			{
				// A state that can't resume gives ResumeNotPaused, a different code from pause and
				// abort.
				if (_instrumentStatus.CurrentMethodState.CanResume())
				{
					_methodRunner.ResumeMethod();
	  				return _replyHandler.CreateSuccessReply();
				}
				return _replyHandler.CreateErrorReply(StatusCode.ReplyError_ResumeNotPaused);
			}
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_ResumeMethodError, ex);
			}
		}

		public Reply AbortMethod()
		{
			try
			{
				// The method runner is asked to abort only when the current state allows it.
				// Otherwise the reply is CantChangeMethodState.
				if (_instrumentStatus.CurrentMethodState.CanBeAborted())
				{
					_methodRunner.AbortMethod(true);
		  			return _replyHandler.CreateSuccessReply();
				}
				return _replyHandler.CreateErrorReply(StatusCode.ReplyError_CantChangeMethodState);
			}
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_AbortMethodError, ex);
			}
		}

		public Reply MoveHome()
		{
		    Reply reply;
			try
			{
			    // Homing is refused on transducer-only motion systems, without an acoustics
			    // connection, and while the instrument is moving. These checks run in that order.
			    if (InstrumentConfiguration.Instrument.GetMotionSystem() == MotionSystem.TransducerOnlySystem)
			    {
			        reply = _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);
                }
			    else if (!_instrumentStatus.AcousticsConnected)
				{
				    reply = _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_NoApiConnection);
				}
				else if (_instrumentStatus.InMotion)
				{
				    reply = _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_InMotion);
				}
				else
				{
					// Homing is started as an asynchronous EstablishHome activity, and the success
					// reply is returned once it has been started. Exceptions from the homing
					// action go through ExecuteAndLogException inside the action, not through this
					// method's catch.
					CurrentActivityManager.BeginActivityAsync(ActivityType.EstablishHome, ActivityOrigin.API, () => ExceptionHandler.ExecuteAndLogException(() => _deviceStatusManager.RunMotionAction( () => { _instrument.EstablishHome(true); }), _logger));
				    reply = _replyHandler.CreateSuccessReply();
                }
            }
			catch (Exception ex)
			{
				reply = _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_MoveHomeError, ex);
			}
		    return reply;
		}

		/// <summary>
		/// Checks run before the move, in this order: motion system, acoustics connection, motion
		/// in progress, home established, and then location-specific rules.
		/// </summary>
		public Reply MoveToInstrumentLocation(InstrumentLocation position)
		{
            Reply reply;
			try
			{
                if (InstrumentConfiguration.Instrument.GetMotionSystem() == MotionSystem.TransducerOnlySystem)
                {
                    reply = _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction);
                }
                else if (!_instrumentStatus.AcousticsConnected)
				{
				    reply = _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_NoApiConnection);
				}
				else if (_instrumentStatus.InMotion)
				{
				    reply = _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_InMotion);
				}
				else if (!_instrumentStatus.IsHomeEstablished)
				{
				    reply = _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_NotHomed);
				}
				else if (position == InstrumentLocation.RFIDScan && _currentMethodManager.CurrentMethod == null)
				{
				    reply = _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_NoHolderSelected);
				}
				else if (position == InstrumentLocation.Start && !InstrumentConfiguration.Water_AutoFillIsSupported && _instrument.IsFillRequired)
				{
				    // For example, moving to Start on an instrument without autofill while
				    // IsFillRequired is true returns NeedsFill with
				    // CannotMoveToStartNotEnoughWater as the move result.
				    reply = _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_NeedsFill, null, null, MoveResult.CannotMoveToStartNotEnoughWater);
				}
				else
				{
                    // The activity type comes from the location. The move runs asynchronously
                    // through RunMotionAction and ExecuteMotion, and failures inside it go through
                    // ExecuteAndLogException.
                    CurrentActivityManager.BeginActivityAsync(position.GetActivityType(), ActivityOrigin.API, () => ExceptionHandler.ExecuteAndLogException(() => _deviceStatusManager.RunMotionAction(() => { _instrument.ExecuteMotion(() => _instrument.MoveTo(position, "<none>", null), $"{nameof(RequestHandler)}.{nameof(MoveToInstrumentLocation)}"); }), _logger));
				    reply = _replyHandler.CreateSuccessReply();
                }
			}
			catch (SonoLabUnsupportedInstrumentLocationException)
			{
                reply = _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_UnsupportedInstrumentLocation);
            }
			catch (Exception ex)
			{
				reply = _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_InstrumentLocationError, ex);
			}
		    return reply;
		}

		/// <summary>
		/// The text must pass validation and SetValues. If either fails, the reply is
		/// InvalidRequestArgumentCount.
		/// </summary>
		public Reply MoveAbsolute(string valuesText)
		{
			if (Coordinate.IsValidCoordinateString(valuesText))
			{
				// The target starts as a copy of the current position, and SetValues then updates
				// it from the text.
				var position = new Coordinate(_instrumentStatus.Position);
				if (position.SetValues(valuesText))
				{
                    CurrentActivityManager.BeginActivity(ActivityType.MoveAbsolute, ActivityOrigin.API, () =>
					{
						var moveCoverAxis = ComputerMoveCoverAxis(position);
						_instrument?.MoveAbsolute(position, moveCoverAxis);
                        // The wait until motion stops is handed to ContinueActivityAsync rather
                        // than done inside the activity action.
                        CurrentActivityManager.ContinueActivityAsync(()=>ExceptionHandler.ExecuteAndLogException(() => { _instrument?.WaitTillNotMoving("<none>", null, false); }, _logger), nameof(MoveAbsolute));
					});

                    return _replyHandler.CreateSuccessReply();
				}
			}
			return _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_InvalidRequestArgumentCount);
		}

		/// <summary>
		/// Returns whether the cover axis should take part in a move. It is false unless a fourth
		/// axis is supported, and true when the cover axis index is -1.
		/// </summary>
		private bool ComputerMoveCoverAxis(Coordinate moveTarget)
		{
			// if 4th axis is supported move to the 4th axis with the highest priority stop, otherwise no need (either the cover is a 3rd axis or the movement isn't true 2D.)
			bool result = false;
			if (InstrumentConfiguration.Motion_System.FourthAxisSupported())
			{
				var coverAxis = InstrumentConfiguration.Motion_CoverAxis;

				//if the cover axis is "predicted" there are no limit switches, so it can't hit one
				if (coverAxis == -1)
				{
					result = true;
				}
				else
				{
					// make sure when you move the cover you talk to the highest priority stop switch:
					// because moving down means find the top of the stoke you need to find the highest switch while moving up means finding the bottom switch you need to find the lowest limit switch.
					var currentAxisStates = _instrumentStatus.AxisStates[coverAxis];
					// A limit switch is active when its Inactive flag is clear. Example: cover
					// axis at 10 with the forward limit active gives true for a target of 5 and
					// false for a target of 12.
					if (!currentAxisStates.HasFlag(DataRecordAxisSwitchStates.ForwardLimitInactive))
					{
						result = moveTarget[coverAxis] < _instrumentStatus.Position[coverAxis];
					}
					else if (!currentAxisStates.HasFlag(DataRecordAxisSwitchStates.ReverseLimitInactive))
					{
						// With the reverse limit active, the cover axis moves only when the target
						// value is greater than the current position.
						result = moveTarget[coverAxis] > _instrumentStatus.Position[coverAxis];
					}
					else
					{
						result = true; // currently at limit switch 
					}
				}
			}
			return result;
		}

		public Reply MoveRelative(string valuesText)
		{
			if (Coordinate.IsValidCoordinateString(valuesText))
			{
				// convert the vector using machine axes and create a relative move
				var position = Coordinate.CreateCoordinateOfLength(InstrumentConfiguration.Motion_NumberOfAxes);
				if (position.SetValues(valuesText))
				{
					CurrentActivityManager.BeginActivity(ActivityType.MoveRelative, ActivityOrigin.API, () =>
					{
						var moveCoverAxis = ComputerMoveCoverAxis(position);
						// The same cover-axis rule as for absolute moves is applied, but here it
						// is given the relative vector.
						_instrument.MoveRelative(position, moveCoverAxis);
						CurrentActivityManager.ContinueActivityAsync(() => ExceptionHandler.ExecuteAndLogException(() => { _instrument?.WaitTillNotMoving("<none>", null, false); }, _logger), nameof(MoveRelative));
					});

                    return _replyHandler.CreateSuccessReply();
				}
			}
			return _replyHandler.CreateMotionErrorReply(StatusCode.ReplyError_InvalidRequestArgumentCount);
		}

		public Reply AdjustWaterLevel()
		{
            try
            {
				// A fixed-transducer instrument needs a selected holder before the water level is
				// adjusted. Other instruments pass the holder on, even when it is null.
				var holder = _currentMethodManager.CurrentHolder;
				if (InstrumentConfiguration.Instrument_FixedTransducer && holder == null) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_NoHolderSelected);
				_waterControlCommands.AdjustWaterLevel(ActivityOrigin.API, holder);
                return _replyHandler.CreateSuccessReply();
            }
            catch (SonoLabAcousticException ex) when (ex.AcousticControllerException == AcousticExceptionType.MethodStarted)
            {
                return _replyHandler.CreateSuccessReply();
            }
            catch (UnsupportedOperationException ex)
            {
                return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction, ex);
            }
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_ServerFault, ex);
			}
		}

		public Reply StopWater()
		{
            try
			{
				// Turns the water flow off through the water control commands, passing false.
				_waterControlCommands.WaterFlowOff(false);
				return _replyHandler.CreateSuccessReply();
			}
            catch (UnsupportedOperationException ex)
            {
                return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction, ex);
            }
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_ServerFault, ex);
			}
		}

        public Reply CirculateWater()
		{
            try
            {
                // An instrument that can't circulate gets a logged CirculateNotSupported reply,
                // built from a new acoustic exception that was not thrown.
                if (!_instrument.CanCirculate()) return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_CirculateNotSupported, new SonoLabAcousticException());
				_waterControlCommands.TryCirculateWater(false);
                return _replyHandler.CreateSuccessReply();
            }
            catch (UnsupportedOperationException ex)
            {
                return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction, ex);
            }
            catch (Exception ex)
            {
                return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_ServerFault, ex);
            }
		}

		public Reply DrainWater()
		{
            try
			{
				// The drain is started with the API as the activity origin; the support and
				// reservoir checks happen in ExecuteRequest.
				_waterControlCommands.DrainBath(ActivityOrigin.API);
				return _replyHandler.CreateSuccessReply();
			}
            catch (UnsupportedOperationException ex)
            {
                return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction, ex);
            }
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_ServerFault, ex);
			}
		}

		public Reply AutoFillEnabled(bool isEnabled)
		{
			try
			{
				// Stores the periodic fill flag in the schedule repository.
				_scheduleRepository.PeriodicFillIsEnabled = isEnabled;
				return _replyHandler.CreateSuccessReply();
			}
            catch (UnsupportedOperationException ex)
            {
                return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction, ex);
            }
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_ScheduleUpdateError, ex);
			}
		}

		public Reply ScheduleEnabled(bool isEnabled)
		{
			try
			{
				// Stores the schedule enable flag in the schedule repository.
				_scheduleRepository.ScheduleIsEnabled = isEnabled;
				return _replyHandler.CreateSuccessReply();
			}
            catch (UnsupportedOperationException ex)
            {
                return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFunction, ex);
            }
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_ScheduleUpdateError, ex);
			}
		}

		/// <summary>
		/// The first argument is parsed as an ExecuteCommand name. Enum.TryParse also accepts
		/// numeric text, so an undefined number such as "42" is parsed and then falls through to
		/// the ServerFault reply below.
		/// </summary>
		private Reply ExecuteExecuteRequestType(Request request)
		{
		    if (request.Args.Length == 0) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_IllegalCommandFormat);

		    var argument0 = request.Args[0];
            if (Enum.TryParse<ExecuteCommand>(argument0, out var executeCommand)) return ExecuteExecuteCommand(executeCommand, request.Args);
		    return _replyHandler.CreateErrorReply(StatusCode.ReplyError_IllegalCommandFormat);
        }

		private Reply ExecuteExecuteCommand(ExecuteCommand executeCommand, string[] args)
		{
		    // Sub-commands without an argument are handled first. The others need a second
		    // argument; for example, ["MoveAbsolute"] alone returns IllegalCommandFormat.
		    switch (executeCommand)
		    {
		        case ExecuteCommand.GetPosition:
		        {
		            return GetPosition();
		        }
		        case ExecuteCommand.ScheduleUpdateNotification:
			    {
				    return ScheduleUpdateNotification();
			    }
		    }
		    if (args.Length < 2) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_IllegalCommandFormat);

		    var argument1 = args[1];
		    switch (executeCommand)
		    {
		        case ExecuteCommand.MoveAbsolute:
		        {
		            return MoveAbsolute(argument1);
		        }
		        case ExecuteCommand.MoveRelative:
		        {
		            return MoveRelative(argument1);
                }
		        case ExecuteCommand.ToggleHandheldCapture:
		        {
		            return HandheldCaptureNotification(argument1);
                }
		    }
		    // A parsed command that matches no case is logged as an error and answered with
		    // ServerFault.
		    _logger.Error($"Unhandled ExecuteCommand: {executeCommand}");
		    return _replyHandler.CreateErrorReply(StatusCode.ReplyError_ServerFault);
		}

        public Reply GetPosition()
		{
		    // The current position is sent back as the text of its ToString.
		    var positionText = _instrumentStatus.Position.ToString();

            return _replyHandler.CreateSuccessReply(positionText);
		}

		private Reply ScheduleUpdateNotification()
	    {
		    // Only cluster instruments accept this. The event is published with no payload.
		    if (!InstrumentConfiguration.IsClusterInstrument) return _replyHandler.CreateErrorReply(StatusCode.ReplyError_UnsupportedInstrumentFeature);

            _eventAggregator.GetEvent<ClusterInstrumentScheduleChanged>().Publish();
		    return _replyHandler.CreateSuccessReply("Schedule change published");
	    }

        private Reply HandheldCaptureNotification(string arg)
	    {
            // bool.TryParse on the trimmed argument accepts "true" or "false" in any letter case.
            // The reply echoes the argument untrimmed.
            if (bool.TryParse(arg.Trim(), out var handheldCaptured))
			{
                _eventAggregator.GetEvent<HandheldRFIDCapturedChanged>().Publish(handheldCaptured);
                return _replyHandler.CreateSuccessReply("Handheld captured: " + arg);
            }
            _logger.Info("Incorrect argument to HandheldCaptureNotification: " + arg);

			// An argument that is not a boolean is logged at info level and answered with
			// InvalidRequestArgumentCount.
			return _replyHandler.CreateErrorReply(StatusCode.ReplyError_InvalidRequestArgumentCount);
		}

		public Reply DownholderControl(bool isOpen)
		{
			try
			{
				// This checks downholder presence on the instrument at run time, in addition to
				// the configuration check made in ExecuteRequest.
				if (!IsDownholderPresent()) return CreateDownholderNotFoundReply();
				_instrument.DownholderControl = isOpen;
				return _replyHandler.CreateSuccessReply();
			}
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_ScheduleUpdateError, ex);
			}
		}

		public Reply GetDownholderIsOpen()
		{
			try
			{
				if (!IsDownholderPresent()) return CreateDownholderNotFoundReply();
				// The current DownholderControl value is returned as text through ToString.
				return _replyHandler.CreateSuccessReply(_instrument.DownholderControl.ToString());
			}
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_ScheduleUpdateError, ex);
			}
		}

		public Reply GetDownholderIsPlatePresent()
		{
			try
			{
				if (!IsDownholderPresent()) return CreateDownholderNotFoundReply();
				// Plate presence is returned as text through ToString.
				return _replyHandler.CreateSuccessReply(_instrument.DownholderIsPlatePresent.ToString());
			}
			catch (Exception ex)
			{
				return _replyHandler.LogAndCreateErrorReply(StatusCode.ReplyError_ScheduleUpdateError, ex);
			}
		}

		public bool IsDownholderPresent() => _instrument.DownholderIsPresent;

		/// <summary>
		/// This is the reply used whenever a downholder handler finds no downholder present.
		/// </summary>
		private Reply CreateDownholderNotFoundReply() => _replyHandler.CreateErrorReply(StatusCode.ReplyError_NotSupportedOnThisInstrument);
	}
}
