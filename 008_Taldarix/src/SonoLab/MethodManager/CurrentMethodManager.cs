/*
 * Holds the instrument's single current method and switches it inside an activity and under a
 * state lock. SetCurrentMethodName treats an empty name as a request to clear. It returns early
 * when the same name is already loaded and still current in the repository, and it refuses to
 * switch while a method is executing. Otherwise it loads and validates the method, then commits
 * name, method, source and validation result together, publishing change events and recording the
 * last method loaded. A failure during the commit restores the saved values and rethrows.
 * RefreshCurrentMethod reruns the setter with the present name, and any handheld RFID event
 * revalidates the current method in place.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Events;

using Prism.Events;
using Prism.Mvvm;

namespace Taldarix.SonoLab.MethodManager
{
    /// <summary>
    /// Reports state changes in two ways, through BindableBase property-change notifications and
    /// through Prism events, and raises both when a new method is committed.
    /// </summary>
    public class CurrentMethodManager : BindableBase, ICurrentMethodManager
    {
        /// <summary>
        /// Text written to the log in place of a null previous method name when state is restored.
        /// </summary>
        private const string NULL = "NULL";

        private IMethodRepository _methodRepository;
        private IEventAggregator _eventAggregator;
        private IStateLock _stateLock;
        private ILastMethodLoadedRepository _lastMethodLoadedRepository;
        private IInstrumentStatus _instrumentStatus;
        /// <summary>
        /// Backing field for MethodValidationResult; its setter publishes
        /// MethodValidationResultChanged only when the value differs.
        /// </summary>
        private MethodValidationResult _methodValidationResult;

        private readonly ILogger _logger = LoggerManager.GetLogger();

        public CurrentMethodManager(IMethodRepository methodRepository, IEventAggregator eventAggregator, IStateLock stateLock, ILastMethodLoadedRepository lastMethodLoadedRepository, IInstrumentStatus instrumentStatus)
        {
            _methodRepository = methodRepository;
            _eventAggregator = eventAggregator;
            _stateLock = stateLock;
            _lastMethodLoadedRepository = lastMethodLoadedRepository;
            _instrumentStatus = instrumentStatus;
            // Goes through the property setter, so MethodValidationResultChanged is published here
            // if the field's initial value differs from NoMethod.
            MethodValidationResult = MethodValidationResult.NoMethod;
            // All five handheld RFID events share one handler that ignores the bool payload, so a
            // change in any of them revalidates the current method.
            _eventAggregator.GetEvent<StatusHandheldRFIDConnectedChanged>().Subscribe(HandheldRFIDStatusChanged);
            _eventAggregator.GetEvent<UseHandheldRFIDSelectionChanged>().Subscribe(HandheldRFIDStatusChanged);
            _eventAggregator.GetEvent<HandheldRFIDIsSupportedChanged>().Subscribe(HandheldRFIDStatusChanged);
            _eventAggregator.GetEvent<HandheldRFIDCapturedChanged>().Subscribe(HandheldRFIDStatusChanged);
            _eventAggregator.GetEvent<HandheldRFIDAvailableChanged>().Subscribe(HandheldRFIDStatusChanged);
        }

        /// <summary>
        /// Revalidates the current method with the second argument true and mirrors the result into
        /// MethodValidationResult, which publishes only on change; does nothing when no method is
        /// set.
        /// </summary>
        private void HandheldRFIDStatusChanged(bool a)
        {
            if (CurrentMethod != null)
            {
                CurrentMethod.MethodValidationResult = MethodValidation.ValidateMethod(CurrentMethod, true);
                MethodValidationResult = CurrentMethod.MethodValidationResult;
            }
        }

        /// <summary>
        /// Changes only through SetCurrentMethodName, together with CurrentMethod, so the two stay
        /// in step after every commit or restore.
        /// </summary>
        public string CurrentMethodName { get; private set; }

        /// <summary>
        /// Source recorded with the last committed change; RefreshCurrentMethod passes it back in
        /// when it reloads.
        /// </summary>
        public ActionSource ActionSource { get; private set; }

        /// <summary>
        /// Sets the name of the current method. If the new method name is null, then the current
        /// method is cleared. 
        /// </summary>
        /// <param name="newMethodName">The name of the new current method, or null to clear.</param>
        /// <param name="actionSource">The source of the action.</param>
        public MethodValidationResult SetCurrentMethodName(string newMethodName, ActionSource actionSource,
            bool checkIfMethodIsRunning = true, bool forceUpdate = false)
        {
            // Code outside an activity must call RefreshCurrentMethod or begin an activity first;
            // this check throws before any state is touched.
            if (!CurrentActivityManager.IsActivityRunning())
                throw new SonoLabInvalidStateException(
                    "SetCurrentMethodName must be run from within an Activity");
            try
            {
                // Reset in the finally block, so it is true only while this call runs, including
                // early returns and exceptions.
                IsSettingMethodName = true;
                newMethodName = string.IsNullOrEmpty(newMethodName) ? null : newMethodName;

                // Snapshot of the four pieces of state so the catch block inside the lock can put
                // them back if the commit throws.
                string savedMethodName = CurrentMethodName;
                IMethod savedMethod = CurrentMethod;
                ActionSource savedActionSource = ActionSource;
                MethodValidationResult savedMethodValidationResult = MethodValidationResult;

                // already set?
                bool methodNameIsTheSame = MethodNamesMatch(savedMethodName, newMethodName);
                // Example: current "Assay1" and requested "assay1" match case-insensitively; if
                // the cached instance is still current and forceUpdate is false, the existing
                // result is returned with no reload.
                if (methodNameIsTheSame)
                {
                    if (newMethodName == null)
                        return MethodValidationResult.NoMethod; // no method selected

                    // If the repository no longer holds this instance as current, or forceUpdate
                    // is set, execution falls through and reloads under the same name.
                    if (savedMethod != null && !forceUpdate && _methodRepository.IsCurrent(savedMethod))
                        return MethodValidationResult; // no change
                }

                //check for running method?
                if (checkIfMethodIsRunning && _instrumentStatus.CurrentMethodState.IsExecuting())
                    throw new SonoLabException("Cannot change current method while a method is running");

                _logger.Info($"Start setting CurrentMethodName to {newMethodName}, checkIfMethodIsRunning={checkIfMethodIsRunning}");

                //get new method or null to clear
                MethodValidationResult validationResult = MethodValidationResult;
                // Times the load and the commit; the elapsed time is logged only when both
                // succeed.
                Stopwatch sw = Stopwatch.StartNew();
                IMethod method = null;
                // Loading runs outside the state lock; only the assignment of the results is
                // locked.
                if (newMethodName != null)
                {
                    // The lambda assigns validationResult and method through the closure; both are
                    // read after this call returns.
                    ExcessiveDurationHelper.LogIfExcessiveDuration(
                        () => { validationResult = _methodRepository.GetMethod(newMethodName, out method, false); },
                        "CurrentMethodManager.GetMethod", _logger);
                    if (method == null)
                    {
                        if (methodNameIsTheSame)
                        {
                            // Edge case - the method went missing or was changed and marked as not loadable, while it was the current method.
                            // Updated the current method info so the UI gets the updated info.
                            ExcessiveDurationHelper.LogIfExcessiveDuration(
                                () =>
                                {
                                    _eventAggregator.GetEvent<MethodCurrentMethodChanged>().Publish(CurrentMethod);
                                },
                                "CurrentMethodManager.PublishMethodCurrentMethodChanged1", _logger);

                        }

                        // Records the failing result even though CurrentMethod keeps the previous
                        // instance, so the exposed result can describe a failed load.
                        MethodValidationResult = validationResult;
                        return validationResult; // no method loaded
                    }

                    // A method that loads but is not loadable returns its result without changing
                    // any state, including MethodValidationResult.
                    if (!validationResult.IsLoadableMethod())
                        return validationResult; // not loadable
                }
                else
                {
                    // Clearing skips the repository and commits a null method with NoMethod.
                    validationResult = MethodValidationResult.NoMethod;
                }

                // Assignments, the event, property notifications and the last-method write all run
                // under the lock, so other locked code never sees a half-switched method.
                _stateLock.ExecuteLocked("CurrentMethodManager.CurrentMethodName.Set", () => {
                    try
                    {
                        //do everything that can throw an exception first!
                        CurrentMethodName = method?.Name;
                        // All fields are assigned before publishing, so handlers that read
                        // CurrentMethod or MethodValidationResult see the new values.
                        CurrentMethod = method;
                        ActionSource = actionSource;
                        MethodValidationResult = validationResult;
                        ExcessiveDurationHelper.LogIfExcessiveDuration(() => { _eventAggregator.GetEvent<MethodCurrentMethodChanged>().Publish(CurrentMethod); },
                            "CurrentMethodManager.PublishMethodCurrentMethodChanged2", _logger);

                        RaisePropertyChanged(nameof(CurrentMethodName));
                        RaisePropertyChanged(nameof(CurrentMethod));

                        // With LastMethodLoadedRepository behind this interface, a null name is
                        // ignored, so clearing keeps the previously stored name.
                        _lastMethodLoadedRepository.LastMethodAccessed = CurrentMethodName;
                    }
                    catch
                    {
                        //Restore state
                        _logger.Info($"Restoring previous method: {savedMethodName ?? NULL}");
                        // Only the method-changed event is republished after restoring; the
                        // property-changed notifications are not raised again.
                        CurrentMethodName = savedMethodName;
                        CurrentMethod = savedMethod;
                        MethodValidationResult = savedMethodValidationResult;
                        ActionSource = savedActionSource;
                        ExcessiveDurationHelper.LogIfExcessiveDuration(() => { _eventAggregator.GetEvent<MethodCurrentMethodChanged>().Publish(CurrentMethod); },
                            "CurrentMethodManager.PublishMethodCurrentMethodChanged3", _logger);
                        // Rethrows so the caller sees the failure; the finally block still clears
                        // IsSettingMethodName.
                        throw;
                    }
                });
                _logger.Info($"Done setting CurrentMethodName to {CurrentMethodName} elapsedMilliseconds={sw.ElapsedMilliseconds}");
                // Returns the committed result, which is NoMethod after a clear.
                return MethodValidationResult;
            }
            finally
            {
                IsSettingMethodName = false;
            }
        }

        /// <summary>
        /// Gets the current method, or null if none is set.
        /// </summary>
        public IMethod CurrentMethod { get; private set; }

        /// <summary>
        /// Gets the current holder, either the method's plate or tube rack.
        /// </summary>
        /// <returns>The current holder, or null if none is set.</returns>
        public IHolder CurrentHolder => CurrentMethod?.Holder;

        /// <summary>
        /// Gets the method validation result of the current method.
        /// </summary>
        public MethodValidationResult MethodValidationResult
        {
            get => _methodValidationResult;
            private set
            {
                // Equality guard stops repeated assignments of the same value from republishing
                // MethodValidationResultChanged.
                if (_methodValidationResult != value)
                {
                    _methodValidationResult = value;
                    _eventAggregator.GetEvent<MethodValidationResultChanged>()
                .Publish(_methodValidationResult);
                }
            }
        }

        /// <summary>
        /// Indicates whether setting the method name is in progress.
        /// </summary>
        public bool IsSettingMethodName { get; private set; }

        /// <summary>
        /// Reloads under the current name. Inside a running activity it calls the setter without
        /// forceUpdate, so an unchanged method that is still current is left as it is. Otherwise it
        /// opens an automatic SelectMethod activity and forces the reload.
        /// </summary>
        public void RefreshCurrentMethod(bool checkIfMethodIsRunning)
        {
            ExcessiveDurationHelper.LogIfExcessiveDuration(
                () => {
                    if (CurrentActivityManager.IsActivityRunning())
                        SetCurrentMethodName(CurrentMethodName, ActionSource, checkIfMethodIsRunning,false);
                    else
                        CurrentActivityManager.BeginActivity<MethodValidationResult>(ActivityType.SelectMethod, ActivityOrigin.Automatic,
                            () => SetCurrentMethodName(CurrentMethodName, ActionSource, checkIfMethodIsRunning, true));
                }
                , "CurrentMethodManager.RefreshCurrentMethod", _logger);
        }

        /// <summary>
        /// Method names must compare case-insensitively.
        /// </summary>
        public static bool MethodNamesMatch(string name1, string name2)
        {
            // Used by SetCurrentMethodName to decide whether a request names the method that is
            // already set.
            return name1.CaseInsensitiveEquals(name2);
        }
    }

}
