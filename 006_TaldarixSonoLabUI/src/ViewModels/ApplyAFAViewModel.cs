/*
 * Lets an operator start and stop an AFA acoustic treatment on the instrument using parameters
 * edited as text. The constructor subscribes to the method-state and acoustics-on events, creates
 * the Apply and Stop commands, and loads defaults for Duration, PIP, CPB and DF from TagLookup.
 * The parameter setters trim, store and validate the value, then refresh command availability.
 * Changing PIP or DF recomputes AIP. ApplyAFA checks the door or cover, then on a background task
 * asks for confirmation, runs the treatment and reports the outcome, with StatusApplyingAFAChanged
 * published true before and false after.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ApplyAFAViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private IInstrumentStatus _instrumentStatus;
        private IInstrument _instrument;
        private string _duration;
        private string _pip;
        private string _df;
        private string _cpb;
        private string _aip;

        /// <summary>
        /// Set only from MethodStateChanged; while true, both Apply and Stop are disabled.
        /// </summary>
        bool _isMethodRunning = false;

        /// <summary>
        /// Caches whether a method is executing and re-evaluates both commands so their enabled
        /// state follows it.
        /// </summary>
        void HandleMethodStateChanged(MethodState methodState) {
            _isMethodRunning = methodState.IsExecuting();
            UpdateUI();
        }

        public DelegateCommand ApplyAFACommand { get; set; }
        public DelegateCommand StopAFACommand { get; set; }

        private bool _afaIsRunning = false;

        public ApplyAFAViewModel(
            IInstrument instrument,
            IInstrumentStatus instrumentStatus)
        {
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;

            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
            // AFAIsRunning follows the acoustics-on status event; ApplyAFA never sets it directly.
            _eventAggregator.GetEvent<StatusAcousticsOnChanged>().Subscribe(acousticsOn => AFAIsRunning = acousticsOn);

            ApplyAFACommand = new DelegateCommand(ApplyAFA, CanApplyAFA);
            StopAFACommand = new DelegateCommand(StopAFA, CanStopAFA);

            // AIP is not loaded here; it is derived through SetAIP whenever the PIP or DF setter
            // stores a changed value.
            Duration = Convert.ToString(TagLookup.Singleton.GetDefault(this, "Duration"));
            PIP = Convert.ToString(TagLookup.Singleton.GetDefault(this, "PIP"));
            CPB = Convert.ToString(TagLookup.Singleton.GetDefault(this, "CPB"));
            DF = Convert.ToString(TagLookup.Singleton.GetDefault(this, "DF"));
        }

        public bool AFAIsRunning {
            get => _afaIsRunning;
            set {
                // Only a change is forwarded, and the field is written inside the callback given
                // to UIHelpers.InvokeAsync rather than directly on the calling thread.
                if (_afaIsRunning != value) {
                    UIHelpers.InvokeAsync(()=>{
                        SetProperty(ref _afaIsRunning, value);
                        UpdateUI();
                    });
                }
            }
        }

        /// <summary>
        /// Apply needs parameters without validation errors, acoustics off and no method executing.
        /// </summary>
        bool CanApplyAFA() {
            return !HasErrors &&
                   !AFAIsRunning &&
                   !_isMethodRunning;
        }

        /// <summary>
        /// Stop is offered only while acoustics are on and no method is executing, so acoustics
        /// driven by a running method cannot be stopped from here.
        /// </summary>
        bool CanStopAFA() {
            if(!AFAIsRunning)
                return false;

            if(_isMethodRunning)
                return false;

            return true;
        }

        /// <summary>
        /// Raising CanExecuteChanged goes through UIHelpers because UpdateUI is called from event
        /// handlers and property setters as well as from the UI.
        /// </summary>
        protected override void UpdateUI() {
            UIHelpers.InvokeAsync(() => {
                ApplyAFACommand.RaiseCanExecuteChanged();
                StopAFACommand.RaiseCanExecuteChanged();
            });
        }

        void StopAFA() {
            UILogger.LogCommand(UICommand.Engineering_StopAFA);

            _instrument.StopTreatment();
        }

        void ApplyAFA() {
            UILogger.LogCommand(UICommand.Engineering_ApplyAFA);

            // With the door or cover open, only an information message is shown and no treatment
            // starts.
            if (_instrumentStatus.DoorOrCoverOpen) {
                var coverDescription = InstrumentConfiguration.Instrument_Cover.ToDescription();

                StaticDialogBoxManager.ShowMessage( $"To apply AFA, close the {coverDescription} or use a physical override", $"{coverDescription} is Open", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
                Task.Run(() => {
                    // The confirmation dialog, the blocking DoTreatment call and the result
                    // dialogs all run on a thread-pool task under a wait cursor.
                    UIHelpers.UseWaitCursor(() => {
                        try {
                            _eventAggregator.GetEvent<StatusApplyingAFAChanged>().Publish(true);

                            // Parsing is inside the try, so a non-numeric value ends in the
                            // generic "Apply AFA failed" message and the finally block still
                            // clears the applying status.
                            var peakIncidentPower = Convert.ToSingle(PIP);
                            var cyclesPerBurst = (uint)Convert.ToInt32(CPB);
                            var dutyFactor = Convert.ToSingle(DF);
                            var treatmentDuration = Convert.ToSingle(Duration);

                            var message = $"Applying AFA:  PIP: {PIP},  CPB: {CPB},  DF: {DF},  Duration: {Duration} seconds\n\nMake sure the sample holder and water level are properly set";

                            var res = StaticDialogBoxManager.ShowMessage(message, $"Applying AFA", MessageBoxButton.OKCancel, MessageBoxImage.Information, 0, MessageBoxResult.OK, "Start");
                            // Choosing Cancel skips the treatment without any message; the finally
                            // block still publishes false.
                            if (res == MessageBoxResult.OK) {
                                DoApplyAFA(peakIncidentPower, cyclesPerBurst, dutyFactor, treatmentDuration);

                                _logger.Info("Apply AFA completed successfully.");
                                StaticDialogBoxManager.ShowMessage("AFA has been successfully applied", "", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                        catch(SonoLabAcousticException ex) when (ex.AcousticControllerException == AcousticExceptionType.User_Stopped_AFA) {
                            // A user stop arrives as a SonoLabAcousticException with
                            // User_Stopped_AFA and is reported as a stop, not as a failure.
                            _logger.Info("Apply AFA was stopped by user.");
                            StaticDialogBoxManager.ShowMessage("AFA was stopped by user", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        catch (Exception ex) {
                            _logger.Error("Apply AFA failed", ex);
                            StaticDialogBoxManager.ShowMessage("Apply AFA failed\n\n" + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        finally {
                            // Runs after success, cancel and every failure alike, so listeners
                            // always see the applying status cleared.
                            _eventAggregator.GetEvent<StatusApplyingAFAChanged>().Publish(false);
                        }
                    });
                });
        }

        /// <summary>
        /// Runs the treatment synchronously. On any exception it stops the treatment before
        /// rethrowing, so ApplyAFA's handlers can still report the error.
        /// </summary>
        void DoApplyAFA(float peakIncidentPower, uint cyclesPerBurst, float dutyFactor, float treatmentDuration)
        {
            _logger.Info($"Applying AFA:, PIP: {peakIncidentPower}, CPB: {cyclesPerBurst}, DF: {dutyFactor}, Duration: {treatmentDuration}");
            try {
                _instrument.DoTreatment(peakIncidentPower,
                                    cyclesPerBurst,
                                    dutyFactor,
                                    treatmentDuration);
            } catch {
                _instrument.StopTreatment();
                throw;
            }
        }

        [Parameter("Treatment.Duration")]
        public string Duration {
            get => _duration;
            set {
                // Exceptions thrown inside the setter are handled by ExceptionHandler and do not
                // reach the binding.
                ExceptionHandler.ExecuteAndIgnoreAllExceptions(() => {
                    value = value.TrimIfNotNull();
                    // SetProperty returns false for an unchanged value, so validation and the UI
                    // refresh run only on a real change.
                    if (SetProperty(ref _duration, value)) {
                        ValidateParameter(value, nameof(Duration));
                        UpdateUI();
                    }
                }, true);
            }
        }

        [Parameter("AFA.PIP")]
        public string PIP {
            get => _pip;
            set {
                ExceptionHandler.ExecuteAndIgnoreAllExceptions(() => {
                    value = value.TrimIfNotNull();
                    if (SetProperty(ref _pip, value)) {
                        SetAIP();
                        // The validation error flag is reset before PIP is revalidated; DF does
                        // the same, but Duration and CPB do not.
                        ValidationError = false;
                        ValidateParameter(value, nameof(PIP));
                        UpdateUI();
                    }
                }, true);
            }
        }

        [Parameter("AFA.DF")]
        public string DF {
            get => _df;
            set {
                ExceptionHandler.ExecuteAndIgnoreAllExceptions(() => {
                    value = value.TrimIfNotNull();
                    if (SetProperty(ref _df, value)) {
                        SetAIP();
                        ValidationError = false;
                        ValidateParameter(value, nameof(DF));
                        UpdateUI();
                    }
                }, true);
            }
        }

        [Parameter("AFA.CPB")]
        public string CPB {
            get => _cpb;
            set {
                ExceptionHandler.ExecuteAndIgnoreAllExceptions(() => {
                    value = value.TrimIfNotNull();
                    if (SetProperty(ref _cpb, value)) {
                        ValidateParameter(value, nameof(CPB));
                        UpdateUI();
                    }
                }, true);
            }
        }

        [Parameter("AFA.AIP")]
        public string AIP {
            get => _aip;
            set {
                ExceptionHandler.ExecuteAndIgnoreAllExceptions(() => {
                    value = value.TrimIfNotNull();
                    if (SetProperty(ref _aip, value)) {
                        // An empty AIP, produced by SetAIP when PIP or DF is not a number, is
                        // stored without validation or a UI refresh.
                        if (!string.IsNullOrEmpty(value)) {
                            ValidateParameter(value, nameof(AIP));
                            UpdateUI();
                        }
                    }
                }, true);
            }
        }

        /// <summary>
        /// AIP is PIP times DF divided by 100, formatted through the AIP tag. For example, PIP "75"
        /// and DF "20" give 75 × 20 / 100 = 15. If either value does not parse, it becomes NaN and
        /// AIP becomes "".
        /// </summary>
        private void SetAIP() {
            var pip = StringExtensionMethods.ToSingle(PIP, float.NaN);
            var df = StringExtensionMethods.ToSingle(DF, float.NaN);

            AIP = (float.IsNaN(pip) || float.IsNaN(df)) ? "" :
                TagLookup.Singleton.GetTag(this, nameof(AIP)).FormatDecimal(pip * df / 100);
        }
    }
}
