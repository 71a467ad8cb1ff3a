using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Events;
using Taldarix.Common.UI;

using Prism.Events;

namespace Taldarix.SonoLab.MethodManager
{
    /// <summary>
    /// Runs the current method: the parser turns it into niblets, and each niblet is carried out through the instrument
    /// in turn, between MethodBeginNiblet and MethodEndNiblet events. The run goes on in the background; pause, resume
    /// and abort requests take effect between niblets and wherever the instrument calls back the pause handlers.
    /// </summary>
    public class MethodRunner : IMethodRunner
    {
        private const int POLL_MILLISECONDS = 50;

        private readonly IEventAggregator _eventAggregator;
        private readonly IInstrument _instrument;
        private readonly IInstrumentStatus _instrumentStatus;
        private readonly ICurrentMethodManager _currentMethodManager;
        private readonly IMethodParser _methodParser;
        private readonly ISystemFailuresInfo _systemFailuresInfo;
        private readonly MethodTimer _methodTimer;
        private readonly IConsumableUsageDetector _consumableUsageDetector;

        private readonly ILogger _logger = LoggerManager.GetLogger();
        private readonly object _lock = new object();
        private readonly ManualResetEventSlim _resumeEvent = new ManualResetEventSlim(true);

        private bool _pauseRequested;
        private bool _delayedPause;
        private bool _abortRequested;
        private MethodState _runState;
        private MethodState _stateWhenPaused;
        private int _nibletIndex;
        private int _nibletIndexWhenPaused;
        private bool _treatmentApplied;
        private bool _movedToFirstPosition;
        private INiblet _currentNiblet;
        private HolderPosition _currentPosition;
        private string _methodErrorMessage;

        public MethodRunner(IEventAggregator eventAggregator, IInstrument instrument, IInstrumentStatus instrumentStatus, ICurrentMethodManager currentMethodManager,
            IMethodParser methodParser, ISystemFailuresInfo systemFailuresInfo, MethodTimer methodTimer, IConsumableUsageDetector consumableUsageDetector)
        {
            _eventAggregator = eventAggregator;
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;
            _currentMethodManager = currentMethodManager;
            _methodParser = methodParser;
            _systemFailuresInfo = systemFailuresInfo;
            _methodTimer = methodTimer;
            _consumableUsageDetector = consumableUsageDetector;
            if (instrument is Taldarix.InstrumentManager.InstrumentBase instrumentBase)
                instrumentBase.PauseMethod = PauseMethod;   // the instrument pauses the run when a door or light curtain opens
        }

        public IMethodFailureInfo MethodFailureDetails { get; private set; }

        public string MethodErrorMessage
        {
            get => _methodErrorMessage;
            private set
            {
                _methodErrorMessage = value;
                _eventAggregator.GetEvent<MethodErrorMessageChanged>().Publish(value);
            }
        }

        public string RFIDSerialNumber { get; private set; }
        public string RFIDLotNumber { get; private set; }
        public DateTime? RFIDBuildDate { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public List<HolderPosition> PositionRestrictions { get; private set; }
        public bool LaunchedFromAPI { get; private set; }
        public bool MethodWasPaused { get; private set; }
        public bool MethodHasBeenStarted { get; private set; }

        public bool AtStartingHeightAndRunWaterLevel()
        {
            return MethodWasPaused && _nibletIndexWhenPaused == 0 && _stateWhenPaused == MethodState.WaitingForWaterLevel;
        }

        /// <summary>
        /// Checks and parses the current method, then runs it in the background (within the current activity, if one is running).
        /// </summary>
        public void RunMethod(List<HolderPosition> positionRestrictions = null)
        {
            IMethod method = _currentMethodManager.CurrentMethod;
            if (method == null) throw new SonoLabException("No method is selected");
            if (_instrumentStatus.CurrentMethodState.IsExecuting()) throw new SonoLabInvalidStateException("A method is already running");
            if (_currentMethodManager.MethodValidationResult != MethodValidationResult.NoError) throw new SonoLabMethodValidationException(_currentMethodManager.MethodValidationResult);

            var niblets = _methodParser.Parse(method, positionRestrictions);
            if (niblets.AFACount == 0) throw new SonoLabNoAFAException();

            lock (_lock)
            {
                _pauseRequested = false;
                _delayedPause = false;
                _abortRequested = false;
                _resumeEvent.Set();
                _nibletIndex = 0;
                _treatmentApplied = false;
                _movedToFirstPosition = false;
                _currentNiblet = null;
                MethodWasPaused = false;
                MethodFailureDetails = null;
                MethodErrorMessage = string.Empty;
                RFIDSerialNumber = string.Empty;
                RFIDLotNumber = string.Empty;
                RFIDBuildDate = null;
                PositionRestrictions = positionRestrictions;
                LaunchedFromAPI = CurrentActivityManager.CurrentActivity != null && CurrentActivityManager.IsActivityRunning() && CurrentActivityManager.CurrentActivity.Origin == ActivityOrigin.API;
                StartTime = DateTime.Now;
                MethodHasBeenStarted = true;
                _systemFailuresInfo.ClearSystemFailures();
                _logger.Info($"RunMethod: method={method.Name}, positions={(positionRestrictions == null ? "all" : string.Join(",", positionRestrictions))}, niblets={niblets.Count}, fromAPI={LaunchedFromAPI}");
                SetRunState(MethodState.Starting);
            }

            if (CurrentActivityManager.CurrentActivity != null && CurrentActivityManager.IsActivityRunning())
                CurrentActivityManager.ContinueActivityAsync(() => Run(method, niblets), nameof(MethodRunner));
            else
                Task.Run(() => Run(method, niblets));
        }

        public void PauseMethod(bool allowDelayedPause = false)
        {
            lock (_lock)
            {
                var state = _instrumentStatus.CurrentMethodState;
                if (!state.CanBePaused() || _pauseRequested || _abortRequested)
                {
                    _logger.Info($"PauseMethod ignored in state {state}");
                    return;
                }
                _pauseRequested = true;
                _delayedPause = allowDelayedPause && _currentNiblet is AFANiblet;
                _resumeEvent.Reset();
                _instrumentStatus.CurrentMethodState = _delayedPause ? MethodState.DelayedPauseRequested : MethodState.PauseRequested;
            }
        }

        public void ResumeMethod()
        {
            lock (_lock)
            {
                if (!_pauseRequested || _abortRequested)
                {
                    _logger.Info($"ResumeMethod ignored in state {_instrumentStatus.CurrentMethodState}");
                    return;
                }
                _pauseRequested = false;
                _delayedPause = false;
                _instrumentStatus.CurrentMethodState = _instrumentStatus.CurrentMethodState == MethodState.Paused ? MethodState.ResumeRequested : _runState;
                _resumeEvent.Set();
            }
        }

        public void AbortMethod(bool throwExceptionIfNotRunning = true)
        {
            INiblet niblet;
            lock (_lock)
            {
                if (!_instrumentStatus.CurrentMethodState.IsExecuting())
                {
                    if (throwExceptionIfNotRunning) throw new SonoLabInvalidStateException("No method is running");
                    return;
                }
                if (_abortRequested) return;
                _abortRequested = true;
                _instrumentStatus.CurrentMethodState = MethodState.AbortRequested;
                _resumeEvent.Set();
                niblet = _currentNiblet;
            }

            // cut short what the instrument is doing, so that the run stops before the next niblet
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                if (niblet is TreatmentNiblet) _instrument.StopTreatment();
                else if (niblet is ScanNiblet) { _instrument.StopTreatment(); _instrument.StopMotion(true); }
                else if (niblet is MotionNiblet) _instrument.StopMotion(true);
            }, _logger, "AbortMethod: stopping the instrument", LogAction.Warn);
        }

        private void Run(IMethod method, INibletList nibletList)
        {
            var niblets = nibletList.ToList();
            MethodState finalState = MethodState.Completed;
            try
            {
                for (_nibletIndex = 0; _nibletIndex < niblets.Count; _nibletIndex++)
                {
                    PauseIfRequested(true);
                    var niblet = niblets[_nibletIndex];
                    lock (_lock) _currentNiblet = niblet;
                    _eventAggregator.GetEvent<MethodBeginNiblet>().Publish(niblet);
                    _methodTimer.TimeAction(() => Execute(niblet, method), nameof(Run), niblet as Niblet, niblet.Name);
                    _eventAggregator.GetEvent<MethodEndNiblet>().Publish(niblet);
                }
                PauseIfRequested(true);
            }
            catch (Exception ex) when (_abortRequested || ex is SonoLabMethodAbortException)
            {
                finalState = (ex as SonoLabMethodAbortException)?.IsCancelled == true ? MethodState.Cancelled : MethodState.Aborted;
                _logger.Info($"Method {method.Name} {finalState.ToDescription()} at niblet {_currentNiblet?.Name}");
            }
            catch (Exception ex)
            {
                finalState = MethodState.Failed;
                ExceptionHandler.LogException(ex, _logger, $"Method {method.Name} failed at niblet {_currentNiblet?.Name}");
                ReportFailure(method, ex);
            }
            finally
            {
                EndTime = DateTime.Now;
                _methodTimer.EndMethodTiming();
                FinishRun(finalState);
            }
        }

        private void FinishRun(MethodState finalState)
        {
            lock (_lock)
            {
                _pauseRequested = false;
                _delayedPause = false;
                _resumeEvent.Set();
                SetRunState(MethodState.Finishing);
            }

            ExceptionHandler.ExecuteAndLogException(() => _instrument.PerformPostMethodAction(LaunchedFromAPI, finalState), _logger, "PerformPostMethodAction failed");

            lock (_lock)
            {
                _currentNiblet = null;
                MethodHasBeenStarted = false;
                _runState = finalState;
                _instrumentStatus.CurrentMethodState = finalState;
            }
            _logger.Info($"Method run ended: {finalState}");
            _eventAggregator.GetEvent<WaitForPostRunActionsDone>().Publish(finalState);
        }

        private void Execute(INiblet niblet, IMethod method)
        {
            IHolder holder = method.Holder;
            switch (niblet)
            {
                case MethodNiblet methodNiblet:
                    PrepareInstrument(methodNiblet, holder);
                    break;
                case ProcessNiblet processNiblet:
                    if (processNiblet.HasDithering)
                        _instrument.SetDitherParameters(processNiblet.DitherRadiusOne, processNiblet.DitherRadiusTwo, processNiblet.DitherRadiusThree, processNiblet.DitherSpeed, processNiblet.DitherPauseDuration);
                    break;
                case MotionNiblet motionNiblet:
                    _currentPosition = motionNiblet.Position;
                    if (!_movedToFirstPosition)
                    {
                        SetRunState(MethodState.MovingToFirstPosition);
                        _instrument.MoveToFirstPosition(motionNiblet.Position, holder, nameof(PauseIfRequested), nameof(PauseIfRequested), () => PauseIfRequested());
                        _movedToFirstPosition = true;
                        SetRunState(MethodState.Running);
                    }
                    else
                    {
                        _instrument.MoveAbsolute(motionNiblet.Position, holder);
                        _instrument.WaitTillNotMoving(nameof(PauseIfRequested), () => PauseIfRequested());
                    }
                    break;
                case DitherNiblet ditherNiblet:
                    if (ditherNiblet.Start)
                    {
                        _instrument.StartDither();
                    }
                    else
                    {
                        _instrument.StopDither();
                        _instrument.WaitTilNotDithering(() => PauseIfRequested());
                    }
                    break;
                case TreatmentNiblet treatmentNiblet:
                    _treatmentApplied = true;
                    _consumableUsageDetector.TreatmentStarted(_currentPosition);
                    _instrument.DoTreatment(treatmentNiblet.PIP, treatmentNiblet.CPB, treatmentNiblet.DF, treatmentNiblet.Duration, IsImmediatePauseRequested, HandlePausing);
                    break;
                case ScanNiblet scanNiblet:
                    _treatmentApplied = true;
                    _movedToFirstPosition = true;
                    _consumableUsageDetector.ScanStarted(scanNiblet.StartPosition, scanNiblet.EndPosition);
                    _instrument.DoScan(scanNiblet.Speed, scanNiblet.PIP, scanNiblet.CPB, scanNiblet.DF, scanNiblet.BDitherRadius, scanNiblet.DitherSpeed,
                        scanNiblet.StartPosition, scanNiblet.EndPosition, scanNiblet.Direction, holder, nameof(PauseIfRequested), () => PauseIfRequested());
                    break;
                case DelayNiblet delayNiblet:
                    Delay(delayNiblet.Duration);
                    break;
                case PromptNiblet promptNiblet:
                    _logger.Info($"Prompt: {promptNiblet.Message}");
                    StaticDialogBoxManager.ShowDialog("Prompt", new PromptDialogViewModel(promptNiblet.Message, _instrument, _instrumentStatus));
                    break;
                // RepeatNiblet, EndRepeatNiblet, EndProcessNiblet, SampleDoneNiblet: mark the run's progress for the listeners of the niblet events
            }
        }

        /// <summary>
        /// Before the first step: the RFID scan of the holder where the method needs one, the run water level, degassed water and the method's temperature.
        /// </summary>
        private void PrepareInstrument(MethodNiblet methodNiblet, IHolder holder)
        {
            _methodTimer.CreateLogFile(methodNiblet, _instrument.CenterPosition);
            _methodTimer.StartMethodTimer();
            _consumableUsageDetector.MethodStarted();

            if (methodNiblet.Method.IsIPValidationRequired())
            {
                SetRunState(MethodState.RFIDScanning);
                if (!_instrument.MoveToRFIDAndWait(nameof(PauseIfRequested), () => PauseIfRequested())) throw new SonoLabException("The plate could not be moved to the RFID reader");
                var scanResult = _instrument.ScanRFIDTag(true, true, true, holder.ConsumablePartNumber, 0, () => PauseIfRequested());
                if (scanResult.Outcome == ScanOutcome.Cancelled) throw new SonoLabMethodAbortException(true);
                if (scanResult.Outcome != ScanOutcome.Success) throw new SonoLabException($"RFID scan of the plate failed: {scanResult.Outcome.ToDescription()}");
                RFIDSerialNumber = scanResult.Tag?.SerialNumber ?? string.Empty;
                RFIDLotNumber = scanResult.Tag?.LotNumber ?? string.Empty;
                RFIDBuildDate = scanResult.Tag?.BuildDate;
                // the whole holder's positions are checked against its usage limit; a consumable past it ends the run here
                _consumableUsageDetector.RFIDTagScanned(scanResult.Tag.TagID, HolderPosition.P12_B1);
                _instrumentStatus.ScannedTags = new List<IScannedTag> { new RFIDScannedTag(HolderPosition.All, scanResult.Tag, RFIDScanLevel.Single) };
            }

            _instrument.PrepareToRunMethod(holder);

            SetRunState(MethodState.WaitingForWaterLevel);
            _instrument.SetRunWaterLevel(holder);
            _instrument.WaitForWaterAdjustmentToComplete(() => PauseIfRequested());

            if (methodNiblet.Method.RunDegas)
            {
                SetRunState(MethodState.WaitingForWaterDegas);
                _instrument.WaitUntilDegasComplete(() => PauseIfRequested());
            }

            SetRunState(MethodState.WaitingForWaterTemperature);
            _instrument.TempSetpoint = methodNiblet.Method.TempSetpoint;
            var temperatureWaitHelper = new MethodTemperatureWaitHelper(_instrumentStatus, _currentMethodManager, _instrument);
            temperatureWaitHelper.Start(true, methodNiblet.Method.TempSetpoint);
            while (!temperatureWaitHelper.IsTemperatureInRange())
            {
                PauseIfRequested();
                Thread.Sleep(POLL_MILLISECONDS);
            }

            SetRunState(MethodState.Running);
        }

        private void Delay(float seconds)
        {
            var stopwatch = Stopwatch.StartNew();
            while (stopwatch.Elapsed.TotalSeconds < seconds)
            {
                if (IsImmediatePauseRequested())
                {
                    stopwatch.Stop();
                    HandlePausing();
                    stopwatch.Start();
                }
                ThrowIfAborted();
                Thread.Sleep((int)Math.Max(1, Math.Min(POLL_MILLISECONDS, (seconds - stopwatch.Elapsed.TotalSeconds) * 1000)));
            }
        }

        private void ReportFailure(IMethod method, Exception ex)
        {
            var failure = _systemFailuresInfo.GetLastFailure();
            bool described = !string.IsNullOrEmpty(failure?.DisplayDescription); // a failure recorded with no text (the usage limit's) reports the exception's
            var details = new MethodFailureInfo(
                failure?.ID ?? SystemFailureErrorCodes.Unspecified,
                failure?.FailureType ?? SystemFailureType.Application,
                described ? failure.Description : ex.Message,
                described ? failure.DisplayDescription : ex.Message,
                method.Name,
                method.HolderName,
                _currentNiblet,
                _runState,
                _treatmentApplied,
                _instrumentStatus.BoardErrors,
                _instrumentStatus.BoardStatus,
                $"{_instrument.InstrumentModel} {_instrument.InstrumentSerialNumber}",
                failure?.ExceptionMessage ?? ex.Message);
            MethodFailureDetails = details;
            MethodErrorMessage = details.DisplayDescription;
            ExceptionHandler.ExecuteAndLogException(() => details.CreateMethodFailureReport(), _logger, "Could not write the method failure report");
        }

        /// <summary>
        /// The state of the run itself; it shows unless a pause or an abort has been requested.
        /// </summary>
        private void SetRunState(MethodState state)
        {
            lock (_lock)
            {
                _runState = state;
                if (!_pauseRequested && !_abortRequested)
                    _instrumentStatus.CurrentMethodState = state;
            }
        }

        private bool IsImmediatePauseRequested()
        {
            lock (_lock) return _pauseRequested && !_delayedPause && !_abortRequested;
        }

        private void ThrowIfAborted()
        {
            if (_abortRequested) throw new SonoLabMethodAbortException();
        }

        /// <summary>
        /// Pauses here if a pause was requested (a delayed one only between niblets) and waits for the resume; throws if the method is aborted.
        /// </summary>
        /// <returns>true if the method paused</returns>
        private bool PauseIfRequested(bool betweenNiblets = false)
        {
            ThrowIfAborted();
            bool pause;
            lock (_lock) pause = _pauseRequested && (betweenNiblets || !_delayedPause);
            if (pause) HandlePausing();
            return pause;
        }

        /// <summary>
        /// Waits, paused, until the method is resumed or aborted.
        /// </summary>
        private void HandlePausing()
        {
            lock (_lock)
            {
                ThrowIfAborted();
                if (!_pauseRequested) return;
                MethodWasPaused = true;
                _stateWhenPaused = _runState;
                _nibletIndexWhenPaused = _nibletIndex;
                _instrumentStatus.CurrentMethodState = MethodState.Paused;
            }
            _logger.Info($"Method paused at niblet {_currentNiblet?.Name} ({_stateWhenPaused})");
            _methodTimer.StopTiming();
            _resumeEvent.Wait();
            _methodTimer.ResumeTiming();
            ThrowIfAborted();
            _logger.Info("Method resumed");
            SetRunState(_runState);
        }
    }
}
