/*
 * Base for history writers that turn event-aggregator notifications about the instrument into
 * protected hooks for subclasses. Enable subscribes to the method state, niblet begin and end, and
 * treatment result events, and Disable removes them; the post-run subscription made in the
 * constructor stays. Each handler records shared run state (start and end times, plate, current
 * niblet and step, latest motion position, pause flags) before it calls the matching virtual hook,
 * so overrides can read that state. The private started and running flags make OnMethodRunning
 * fire once per run, and OnMethodEnd fire only after a Starting state was seen.
 */
using System;
using System.Collections.Generic;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.MethodManager;

namespace Taldarix.SonoLab.History
{
  public abstract class BaseFileWriter
  {
    protected static bool LOG_ALL_HOLDER_POSITIONS = true;

    private static readonly ILogger _logger = LoggerManager.GetLogger();
    protected readonly IEventAggregator _eventAggregator;
    protected readonly ICurrentMethodManager _currentMethodManager;
    protected readonly IMethodRunner _methodRunner;
    protected readonly IInstrumentStatus _instrumentStatus;
    protected readonly ICurrentUserManager _currentUserManager;

    private bool _methodStarted = false;
    private bool _methodRunning = false;

    public BaseFileWriter(IEventAggregator eventAggregator, ICurrentMethodManager currentMethodManager, IMethodRunner methodRunner, IInstrumentStatus instrumentStatus, ICurrentUserManager currentUserManager)
    {
      _eventAggregator = eventAggregator;
      _currentMethodManager = currentMethodManager;
      _methodRunner = methodRunner;
      _instrumentStatus = instrumentStatus;
      _currentUserManager = currentUserManager;

      // Subscribed here rather than in Enable, so end-of-run handling stays wired after Disable.
      // Prism's default subscription holds the handler by weak reference.
      _eventAggregator.GetEvent<WaitForPostRunActionsDone>().Subscribe(PerformPostRunActions);
    }

    public virtual void Enable()
    {
      // The true argument makes each event keep a strong reference to this writer, so the
      // subscriptions hold until Disable removes them.
      _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged, true);
      _eventAggregator.GetEvent<MethodBeginNiblet>().Subscribe(HandleNibletBegin, true);
      _eventAggregator.GetEvent<MethodEndNiblet>().Subscribe(HandleNibletEnd, true);
      _eventAggregator.GetEvent<StatusTreatmentResultChanged>().Subscribe(HandleTreatmentResultChanged, true);
    }

    public virtual void Disable()
    {
      _eventAggregator.GetEvent<MethodStateChanged>().Unsubscribe(HandleMethodStateChanged);
      _eventAggregator.GetEvent<MethodBeginNiblet>().Unsubscribe(HandleNibletBegin);
      _eventAggregator.GetEvent<MethodEndNiblet>().Unsubscribe(HandleNibletEnd);
      _eventAggregator.GetEvent<StatusTreatmentResultChanged>().Unsubscribe(HandleTreatmentResultChanged);
    }

    protected virtual void OnMethodStarting() { }
    protected virtual void OnMethodRunning() { }
    protected virtual void OnMethodEnd(MethodState methodState) { }
    protected virtual void OnMethodPause() { }
    protected virtual void OnMethodResume() { }

    protected virtual void OnAFABegin(INiblet niblet) { }
    protected virtual void OnAFAEnd(INiblet niblet) { }
    protected virtual void OnDelayBegin(INiblet niblet) { }
    protected virtual void OnDelayEnd(INiblet niblet) { }

    protected virtual void OnNibletBegin(INiblet niblet) { }
    protected virtual void OnNibletEnd(INiblet niblet) { }

    protected DateTime MethodStartTime { get; private set; }
    protected DateTime MethodEndTime { get; private set; }
    protected DateTime NibletStartTime { get; private set; }
    protected DateTime NibletEndTime { get; private set; }
    protected bool IsPaused { get; private set; }

    protected bool WasNibletPaused { get; private set; }
    protected bool WasMethodPaused { get; private set; }
    /// <summary>
    /// Shared by the niblet handlers and the treatment-result handler, so the current niblet, the
    /// times and the position are updated and read as one unit. Subclasses can take it too.
    /// </summary>
    protected object Lock { get; private set; } = new object();
    protected Method Method { get; private set; }
    /// <summary>
    /// Settable by subclasses, so a writer that acts outside a run can assign the plate itself.
    /// </summary>
    protected Plate Plate { get; set; }
    protected HolderPosition LatestMotionPosition { get; private set; }
    protected INiblet CurrentNiblet { get; private set; }
    protected IStep CurrentStep { get; private set; }

    /// <summary>
    /// Needs LatestMotionPosition, which is set only when a motion niblet ends. A line transducer
    /// reports that one position. A point transducer reports every position in its column over the
    /// plate's effective rows, separated by spaces. Any other shape gives an empty string.
    /// </summary>
    protected string CalculateTreatmentPlateLocationText()
    {
      string ans = "";
      if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line)
      {
        ans = LatestMotionPosition.ToString();
      }
      else if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Point)
      {
        ans = string.Join(" ", HolderPositionHelper.CalcPositionsInRange(LatestMotionPosition.GetColumnNumber(), LatestMotionPosition.GetColumnNumber(), Plate.EffectiveNumberOfRows));
      }
      return ans;
    }

    protected string CalculateScanPlateLocationText(ScanNiblet scanNiblet)
    {
      // Covers every column from the scan's start column to its end column across the effective
      // rows, separated by spaces.
      List<HolderPosition> ans = HolderPositionHelper.CalcPositionsInRange(scanNiblet.StartPosition.GetColumnNumber(), scanNiblet.EndPosition.GetColumnNumber(), Plate.EffectiveNumberOfRows);
      return string.Join(" ", ans);
    }

    private void HandleMethodStateChanged(MethodState methodState)
    {
      ExceptionHandler.ExecuteAndLogException(() =>
      {
        // Starting resets both flags and the pause state, then captures the method and its holder.
        // The casts need a Method whose holder is a Plate.
        if (methodState == MethodState.Starting)
        {
          // Method starting.
          _methodStarted = true;
          _methodRunning = false;
          MethodStartTime = _methodRunner.StartTime;

          Method = (Method)_currentMethodManager.CurrentMethod;
          Plate = (Plate)Method.Holder;

          WasMethodPaused = false;
          IsPaused = false;
          OnMethodStarting();
        }
        else if (methodState == MethodState.Running)
        {
          // Method is (still) running.
          if (!_methodRunning)
          {
            // Running can arrive many times; the flag limits OnMethodRunning to the first Running
            // after Starting. A Running that arrives while paused also counts as a resume.
            _methodRunning = true;
            // Method running.
            OnMethodRunning();
          }
          if (IsPaused)
          {
            // Method resumed.
            IsPaused = false;
            OnMethodResume();
          }
        }
        else if (methodState.IsPaused())
        {
          // Method paused.
          IsPaused = true;
          // WasMethodPaused stays set for the rest of the run. WasNibletPaused is reset only when
          // the next AFA niblet begins.
          WasMethodPaused = true;
          WasNibletPaused = true;
          OnMethodPause();
        }
      }, _logger);
    }

    private void PerformPostRunActions(MethodState finalMethodState)
    {
      // Stop notifications are ignored when no Starting was seen, so OnMethodEnd runs once per
      // started run. IsPaused is cleared only after OnMethodEnd, so the hook still sees whether
      // the run ended paused.
      if (_methodStarted && finalMethodState.IsStopped())
      {
        // Method ending.
        _methodStarted = false;
        _methodRunning = false;
        MethodEndTime = _methodRunner.EndTime;

        OnMethodEnd(finalMethodState);
        IsPaused = false;
      }
    }

    private void HandleNibletBegin(INiblet niblet)
    {
      ExceptionHandler.ExecuteAndLogException(() =>
      {
        lock (Lock)
        {
          CurrentNiblet = niblet;
          CurrentStep = niblet.Step;
          // OnNibletBegin runs before the AFA timing reset, so it still sees the previous start
          // time and pause flag. The AFA begin hook is raised later, by the treatment result.
          OnNibletBegin(niblet);
          if (niblet is AFANiblet)
          {
            NibletStartTime = DateTime.Now;
            WasNibletPaused = false;
          }
          else if (niblet is DelayNiblet)
          {
            OnDelayBegin(niblet);
          }
        }
      }, _logger);
    }

    private void HandleNibletEnd(INiblet niblet)
    {
      ExceptionHandler.ExecuteAndLogException(() =>
      {
        lock (Lock)
        {
          // The end time is stamped for every niblet type. The motion position is updated before
          // OnNibletEnd, so the hook and the location-text helpers see the new position. A delay's
          // OnDelayEnd runs before OnNibletEnd, which is the reverse of the begin order.
          NibletEndTime = DateTime.Now;
          if (niblet is MotionNiblet motionNiblet)
          {
            LatestMotionPosition = motionNiblet.Position;
          }
          else if (niblet is DelayNiblet)
          {
            OnDelayEnd(niblet);
          }
          OnNibletEnd(niblet);
        }
      }, _logger);
    }

    private void HandleTreatmentResultChanged(InstrumentTaskResult treatmentResult)
    {
      // Treatment results that arrive outside an executing method are dropped before the lock is
      // taken. The AFA hooks receive CurrentNiblet, the niblet that most recently began.
      if (_instrumentStatus.CurrentMethodState.IsntExecuting()) return;

      ExceptionHandler.ExecuteAndLogException(() =>
      {
        lock (Lock)
        {
          if (treatmentResult.IsTreatmentRunning())
          {
            OnAFABegin(CurrentNiblet);
          }
          else if (treatmentResult.IsTreatmentDone())
          {
            OnAFAEnd(CurrentNiblet);
          }
        }
      }, _logger);
    }
  }
}
