/*
 * Records a CSV history of a running method by reacting to method, niblet, AFA and delay callbacks
 * from the base writer. Each method start waits for any earlier history thread to end, aborting it
 * after MAX_WAIT_FOR_HISTORY_WRITER ms, then writes a fresh file with COLUMN_HEADERS and starts a
 * background thread. The callbacks only change a shared collection state under Lock, and the
 * thread appends one row per sample interval while that state is Collect. Pausing diverts state
 * changes into a resume state, which is restored on resume. Ending the method requests a stop and
 * blocks until the thread reports Stopped.
 */
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Helpers;
using Taldarix.Common.Interfaces;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Taldarix.SonoLab.MethodManager;

namespace Taldarix.SonoLab.History
{
    public class HistoryFileWriter : BaseFileWriter, IHistoryFileWriter
    {
        private enum HistoryCollectionState
        {
            DontCollect,
            Collect,
            StopRequested,
            Stopped
        }

        /// <summary>
        /// Eleven columns, in the same order as the values that WriteLine joins.
        /// </summary>
        public const string COLUMN_HEADERS =
            "Time,Index,Step Type,StepId,Plate Location,Step Time,Power,Temperature,Water Level,Instrument Status,Instrument Errors";

        /// <summary>
        /// Poll step, in ms, used while waiting for the previous run's history thread to clear
        /// itself.
        /// </summary>
        public const int WAIT_FOR_HISTORY_WRITER_INCREMENT = 200;
        public const int MAX_WAIT_FOR_HISTORY_WRITER = 20000;
        /// <summary>
        /// Longest wait, in ms, on the start signal before the thread rechecks whether a stop was
        /// requested.
        /// </summary>
        public const int WAIT_FOR_COLLECTION_START = 200;
        /// <summary>
        /// Tick length, in ms, of the collecting loop; each tick takes this much off _nextWriteDue.
        /// </summary>
        public const int CHECK_IF_STILL_COLLECTING = 50;

        private readonly ILogger _logger = LoggerManager.GetLogger();

        public HistoryFileWriter(IEventAggregator eventAggregator,
            ICurrentMethodManager currentMethodManager,
            IInstrumentStatus instrumentStatus,
            IMethodRunner methodRunner, ICurrentUserManager currentUserManager
        )
            : base(eventAggregator, currentMethodManager, methodRunner, instrumentStatus, currentUserManager)
        {
        }

        private string _historyFilePath;
        private HistoryCollectionState _historyCollectionState;
        private int _stepNumber;
        private AutoResetEvent _startCollectingHistory = new AutoResetEvent(false);

        private Thread _historyThread;
        private long _historyLineCounter;
        private Stopwatch _delayTimer = new Stopwatch();
        private Stopwatch _treatmentTimer = new Stopwatch();

        private INiblet _currentNiblet;
        private INiblet _afaNiblet;

        /// <summary>
        /// Countdown in ms to the next row; it is reset to the sample interval whenever collection
        /// starts or drops to DontCollect.
        /// </summary>
        private int _nextWriteDue = InstrumentConfiguration.History_SampleInterval;

        protected override void OnMethodStarting()
        {
            base.OnMethodStarting();

            // The bounded wait ends once HistoryThreadEnded clears _historyThread; if it times
            // out, clearing the field here lets StartHistoryThread run without throwing, and the
            // old thread is then aborted.
            if (_historyThread != null && !Task.Run(WaitForHistoryThreadToExit).Wait(MAX_WAIT_FOR_HISTORY_WRITER))
            {
                _logger.Warn($"History file writer thread from previous method run did not complete: aborting that thread");
                var previousHistoryThread = _historyThread;
                HistoryThreadEnded();
                TaskHelpers.RunAndIgnoreAllExceptions(() => previousHistoryThread.Abort());
            }

            Initialize();
        }

        private void Initialize()
        {
            CreateFile();
            _stepNumber = 0;
            _historyLineCounter = 0;
            // Unpausing first keeps the DontCollect below from being stored as a resume state
            // instead of applied.
            _isPaused = false;

            SetHistoryCollectionState(HistoryCollectionState.DontCollect);
            StartHistoryThread();
        }

        private void WaitForHistoryThreadToExit()
        {
            if (_historyThread != null)
            {
                _logger.Info("Waiting for history writer thread to finish");
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                do
                {
                    Thread.Sleep(WAIT_FOR_HISTORY_WRITER_INCREMENT);
                } while (_historyThread != null);

                _logger.Info($"Waited {stopWatch.Elapsed.TotalMilliseconds} milliseconds for history thread to exit");
            }
        }

        protected override void OnMethodEnd(MethodState methodState)
        {
            lock (Lock)
            {
                // Clearing the pause first keeps StopRequested from being diverted into the resume
                // state.
                _isPaused = false;
                SetHistoryCollectionState(HistoryCollectionState.StopRequested);
                if (_historyThread == null)
                {
                    _logger.Info("History method ended before history collection started");
                    // With no thread running, nothing else would ever set Stopped.
                    SetHistoryCollectionState(HistoryCollectionState.Stopped);
                    return;
                }
            }

            // Spins outside Lock so the history thread can take Lock, finish its loop and set
            // Stopped.
            while (_historyCollectionState != HistoryCollectionState.Stopped)
            {
                Thread.Sleep(10);
            }
        }

        protected override void OnNibletBegin(INiblet niblet)
        {
            lock (Lock)
            {
                base.OnNibletBegin(niblet);

                _currentNiblet = niblet;
                // Only AFA and delay niblets advance the step number written in each row's Index
                // column.
                if (niblet is AFANiblet || (niblet is DelayNiblet))
                {
                    _stepNumber++;
                }

                _treatmentTimer.Reset();
                _delayTimer.Reset();
            }
        }

        protected override void OnNibletEnd(INiblet niblet)
        {
            lock (Lock)
            {
                base.OnNibletEnd(niblet);
                _currentNiblet = null;
                _delayTimer.Stop();
                _treatmentTimer.Stop();
                SetHistoryCollectionState(HistoryCollectionState.DontCollect);
            }
        }

        protected override void OnAFABegin(INiblet niblet)
        {
            lock (Lock)
            {
                // A repeated begin for the stored AFA niblet leaves the timer alone, so treatment
                // time keeps accumulating.
                if (niblet != _afaNiblet)
                {
                    _afaNiblet = _currentNiblet;
                    _treatmentTimer.Start();
                }

                SetHistoryCollectionState(HistoryCollectionState.Collect);
            }
        }

        protected override void OnAFAEnd(INiblet niblet)
        {
            lock (Lock)
            {
                _afaNiblet = null;
            }
        }

        protected override void OnDelayBegin(INiblet niblet)
        {
            lock (Lock)
            {
                SetHistoryCollectionState(HistoryCollectionState.Collect);
                _delayTimer.Restart();
            }
        }

        protected override void OnDelayEnd(INiblet niblet)
        {
            lock (Lock)
            {
                SetHistoryCollectionState(HistoryCollectionState.DontCollect);
                _delayTimer.Stop();
            }
        }

        protected override void OnMethodPause()
        {
            lock (Lock)
            {
                // The state is saved before DontCollect is applied, and _isPaused is set last,
                // because while paused SetHistoryCollectionState stores new states as the resume
                // state rather than applying them.
                SetResumeState(_historyCollectionState);
                SetHistoryCollectionState(HistoryCollectionState.DontCollect);
                _isPaused = true;
                if (_currentNiblet is DelayNiblet)
                {
                    _delayTimer.Stop();
                }
                else if (_currentNiblet is AFANiblet)
                {
                    _treatmentTimer.Stop();
                }
            }
        }

        protected override void OnMethodResume()
        {
            lock (Lock)
            {
                _isPaused = false;
                // Any change requested during the pause, such as a niblet ending, was stored as
                // the resume state and takes effect here.
                SetHistoryCollectionState(_resumeState);
                // Only the delay timer is restarted here.
                if (_currentNiblet is DelayNiblet)
                {
                    _delayTimer.Start();
                }
            }
        }

        private void StartHistoryThread()
        {
            if (_historyThread != null)
                throw new SonoLabException("History thread is already running");

            _historyThread = new Thread(HistoryThreadMethod) { Name = "History Thread", IsBackground = true };
            _historyThread.Start();
        }

        private HistoryCollectionState _resumeState;
        private bool _isPaused;

        private void SetResumeState(HistoryCollectionState state)
        {
            _logger.Info($"History resume state = {_resumeState}");
            _resumeState = state;
        }

        private void SetHistoryCollectionState(HistoryCollectionState state)
        {
            if (state != _historyCollectionState)
            {
                _logger.Info($"About to change history collection state to {state}, line count = {_historyLineCounter}");
            }

            lock (Lock)
            {
                // While paused, the requested state is kept for OnMethodResume and collection
                // stays off.
                if (_isPaused)
                {
                    SetResumeState(state);
                    return;
                }

                if (state == _historyCollectionState)
                    return;

                // Don't lose a "Stopped" signal.
                if (_historyCollectionState == HistoryCollectionState.StopRequested && state != HistoryCollectionState.Stopped)
                {
                    _logger.Info($"Attempt to set history collection state to {state}, but current state is StopRequested, line count = {_historyLineCounter}");
                    return;
                }

                _historyCollectionState = state;
                // Signalling on Collect or StopRequested wakes the thread at once instead of after
                // its 200 ms wait.
                if (_historyCollectionState == HistoryCollectionState.Collect || _historyCollectionState == HistoryCollectionState.StopRequested)
                {
                    _startCollectingHistory.Set();
                }
                else if (_historyCollectionState == HistoryCollectionState.DontCollect)
                {
                    _nextWriteDue = InstrumentConfiguration.History_SampleInterval;
                }
            }

            _logger.Info($"History collection state changed to {_historyCollectionState}, line count = {_historyLineCounter}");
        }

        private void HistoryThreadMethod()
        {
            _logger.Info("History collection started");

            // The outer loop wakes at least every WAIT_FOR_COLLECTION_START ms so that a stop
            // request is seen even when no signal arrives.
            while (_historyCollectionState != HistoryCollectionState.StopRequested)
            {
                _startCollectingHistory.WaitOne(WAIT_FOR_COLLECTION_START);
                _nextWriteDue = InstrumentConfiguration.History_SampleInterval;
                while (true)
                {
                    lock (Lock)
                    {
                        if (_historyCollectionState != HistoryCollectionState.Collect)
                            break;

                        // With a 1000 ms sample interval, 20 ticks of 50 ms bring the countdown to
                        // 0, so a row is written about once a second plus lock and write time.
                        _nextWriteDue = _nextWriteDue - CHECK_IF_STILL_COLLECTING;
                        if (_nextWriteDue <= 0)
                        {
                            WriteLine();
                            _nextWriteDue = InstrumentConfiguration.History_SampleInterval;
                        }
                    }

                    Thread.Sleep(CHECK_IF_STILL_COLLECTING);
                }
            }

            SetHistoryCollectionState(HistoryCollectionState.Stopped);
            _logger.Info("History collection stopped");
            // Clearing the thread field here is what lets OnMethodStarting's wait and
            // StartHistoryThread proceed on the next run.
            HistoryThreadEnded();
        }

        private void HistoryThreadEnded()
        {
            lock (Lock)
            {
                _historyFilePath = null;
                _historyThread = null;
            }
        }

        private void WriteLine()
        {
            ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
            {
                lock (Lock)
                {
                    var stepType = GetCurrentStepType();
                    // Rows are written only during treatment, scan or delay steps; any other step
                    // type yields null and no row.
                    if (stepType != null)
                    {
                        // The file is reopened for append on every row, so each row is written and
                        // closed on its own.
                        using (StreamWriter file = File.AppendText(_historyFilePath))

                            file.WriteLine(
                                $"{DateTime.Now:o}," +
                                $"{_stepNumber}," +
                                $"{stepType}," +
                                $"{GetCurrentStepId()}," +
                                $"{CalculatePlateLocationText()}," +
                                $"{CalculateTreatmentTimeText()}," +
                                $"{GetPower()}," +
                                $"{GetTemperature()}," +
                                $"{GetWaterLevel()}," +
                                $"{GetInstrumentStatus()}," +
                                $"{GetInstrumentErrors()}");
                    }
                }
            }, true);
            // Counts write attempts, including ones that wrote no row.
            _historyLineCounter = _historyLineCounter + 1;
        }

        private string CalculateTreatmentTimeText()
        {
            var elapsedTime = TimeSpan.Zero;
            if (CurrentNiblet is AFANiblet)
            {
                elapsedTime = _treatmentTimer.Elapsed;
            }
            else if (CurrentNiblet is DelayNiblet)
            {
                elapsedTime = _delayTimer.Elapsed;
            }

            // Steps other than AFA or delay report "0.00"; 1.234 s of elapsed time becomes "1.23".
            return elapsedTime.TotalSeconds.ToString("F2");
        }

        private string CalculatePlateLocationText()
        {
            string plateLocationText = string.Empty;
            if (CurrentNiblet is TreatmentNiblet)
            {
                plateLocationText = CalculateTreatmentPlateLocationText();
            }
            else if (CurrentNiblet is ScanNiblet scanNiblet)
            {
                plateLocationText = CalculateScanPlateLocationText(scanNiblet);
            }

            return plateLocationText;
        }

        private void CreateFile()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                lock (Lock)
                {
                    _historyFilePath = CreateHistoryFilePath();
                    _logger.Info($"Creating Measurements file {_historyFilePath}");
                    // Creates or overwrites the file, leaving only the header row.
                    using (StreamWriter writer = File.CreateText(_historyFilePath))
                    {
                        writer.WriteLine(COLUMN_HEADERS);
                    }
                }
            }, _logger);
        }

        private string CreateHistoryFilePath()
        {
            // The method run folder is created on disk if needed before the file path is built
            // from it.
            string methodFolder = HistoryFolderManager.CreateMethodRunFolder(_methodRunner, _currentMethodManager.CurrentMethod);
            return Path.Combine(methodFolder, CreateHistoryFilename());
        }

        private string CreateHistoryFilename()
        {
            // The name is the standards prefix, an underscore, the method start time as
            // MM_dd_yyyy-HH-mm-ss, then the standards extension.
            return $"{Standards.Instance.HistoryMeasurementsPrefix}_" +
                   $"{MethodStartTime:MM_dd_yyyy-HH-mm-ss}.{Standards.Instance.HistoryMeasurementsExtension}";
        }

        private string GetPower()
        {
            return _instrumentStatus.CurrentPower.ToString("F2");
        }

        private string GetTemperature()
        {
            return _instrumentStatus.CurrentWaterTemp.ToString("F2");
        }

        private string GetWaterLevel()
        {
            return _instrumentStatus.CurrentWaterLevel.ToString("F2");
        }

        private string GetInstrumentStatus()
        {
            return _instrumentStatus.BoardStatusString;
        }

        private string GetInstrumentErrors()
        {
            return _instrumentStatus.BoardErrorsString;
        }

        private string GetCurrentStepType()
        {
            string stepType = null;
            if (CurrentStep != null)
            {
                if (CurrentStep is TreatmentStep)
                {
                    stepType = "Treatment";
                }
                else if (CurrentStep is ScanStep)
                {
                    stepType = "Scan";
                }
                else if (CurrentStep is DelayStep)
                {
                    stepType = "Delay";
                }
            }

            return stepType;
        }

        private string GetCurrentStepId()
        {
            // Called only after GetCurrentStepType returned a type, which requires CurrentStep to
            // be non-null.
            return CurrentStep.ID.ToString();
        }
    }
}
