/*
 * Drives a manual motor panel: it shows each axis's name, speed and amplifier gain, lets the user
 * change or restore the gains, and locks or unlocks the instrument door. The constructor reads the
 * motion system, speeds and axis names from InstrumentConfiguration and wires four commands that
 * share one can-execute check. ActivateTab loads the gains read from the instrument and subscribes
 * to motion-connection changes; DeactivateTab removes that subscription, so the two are expected
 * to be called in pairs. Gains are stored as integers on the instrument and as doubles here, and
 * GetMotorGains and SetGains convert between the two.
 */
using System;
using System.Collections.Generic;
using Prism.Commands;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;

namespace Taldarix.SonoLab.UI.ViewModels
{
    
    /// <summary>
    /// View model for the motor controls. Nothing is set up when the configured motion system is
    /// None.
    /// </summary>
    public class ManFieldMotorsViewModel : ViewModelBase
    {
        /// <summary>
        /// With no motion system the early return leaves the instrument references, speed lists,
        /// commands and labels at their defaults, so the remaining setup runs only for a configured
        /// system.
        /// </summary>
        public ManFieldMotorsViewModel( IInstrument instrument, IInstrumentStatus instrumentStatus ) : base()
        {
            if ( InstrumentConfiguration.Motion_System == MotionSystem.None )
                return;
            
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;
            // The motion system is captured once here. ThirdAxisSupported and FourthAxisSupported
            // read this copy, while IsAxis_3_Present and IsAxis_4_Present read the configuration
            // again on each get.
            _motionSystem = InstrumentConfiguration.Motion_System;
            
            // Copy the speeds over, applicable for the instrument's axes; fill the others with blanks.
            for ( int i = 0; i < 4; i++ )
            {
                // Four slots are always filled so the display can bind to a fixed four entries.
                // For example, with 3 axes and speeds 10, 10 and 5, AxisSpeed becomes
                // "10","10","5","" and FastAxisSpeed becomes "20","20","10","".
                if ( i < InstrumentConfiguration.Motion_System.NumberOfAxes() )
                {
                    double axisSpeed = InstrumentConfiguration.Motion_MovementSpeeds[i];
                    _axisSpeeds.Add( axisSpeed.ToString() );
                    // The fast speed is twice the configured speed. It is formatted with
                    // double.ToString(), which uses the current culture.
                    _fastAxisSpeeds.Add( ( 2.0 * axisSpeed ).ToString() );
                }
                else
                {
                    _axisSpeeds.Add( string.Empty );
                    _fastAxisSpeeds.Add( string.Empty );
                }
            }
            
            // All four commands share CanExec_MotorsCommand, so they are enabled and disabled
            // together. They are only re-queried when UpdateTabUI raises CanExecuteChanged.
            DefaultsCommand = new DelegateCommand( RestoreDefaults, CanExec_MotorsCommand );
            SetGainsCommand = new DelegateCommand( SetGains, CanExec_MotorsCommand );
            LockDoorCommand = new DelegateCommand( Exec_LockDoor, CanExec_MotorsCommand );
            UnlockDoorCommand = new DelegateCommand( Exec_UnlockDoor, CanExec_MotorsCommand );
            
            // Set up other properties.
            FirstAxisLabel = InstrumentConfiguration.Motion_FirstAxisName + " Motor Gain:";
            // Each label is the configured axis name followed by " Motor Gain:". SetGains and
            // RestoreDefaults strip that text again to build log keys.
            SecondAxisLabel = InstrumentConfiguration.Motion_SecondAxisName + " Motor Gain:";
            ThirdAxisLabel = InstrumentConfiguration.Motion_ThirdAxisName + " Motor Gain:";
            FourthAxisLabel = InstrumentConfiguration.Motion_FourthAxisName + " Motor Gain:";
            MotorGains = MOTOR_GAIN_OPTIONS;
        }
        
        /// <summary>
        /// DeactivateTab clears this flag when it removes a subscription. Nothing here sets it to
        /// true.
        /// </summary>
        public bool ActiveControl
        {
            get; set;
        }
        
        // Commands used to trigger the motor and door operations.
        public DelegateCommand DefaultsCommand
        {
            get; private set;
        }
        public DelegateCommand SetGainsCommand
        {
            get; private set;
        }
        public DelegateCommand LockDoorCommand { get; }
        public DelegateCommand UnlockDoorCommand { get; }
        
        // Gets the options for the motor gains.
        public List<double> MotorGains
        {
            get
            {
                return _motorGains;
            }
            set
            {
                SetProperty( ref _motorGains, value );
            }
        }
        /// <summary>
        /// These are the gain choices offered to the user. 0.5 matches what ConvertGain shows for a
        /// raw gain of 0.
        /// </summary>
        private List<double> MOTOR_GAIN_OPTIONS = new() { 0.5, 1, 2 };
        
        // Characteristics for the motor gains.
        public string FirstAxisLabel
        {
            get
            {
                return _firstAxisLabel;
            }
            set
            {
                SetProperty( ref _firstAxisLabel, value );
            }
        }
        public string SecondAxisLabel
        {
            get
            {
                return _secondAxisLabel;
            }
            set
            {
                SetProperty( ref _secondAxisLabel, value );
            }
        }
        public string ThirdAxisLabel
        {
            get
            {
                return _thirdAxisLabel;
            }
            set
            {
                SetProperty( ref _thirdAxisLabel, value );
            }
        }
        public string FourthAxisLabel
        {
            get
            {
                return _fourthAxisLabel;
            }
            set
            {
                SetProperty( ref _fourthAxisLabel, value );
            }
        }
        /// <summary>
        /// Gains are held as doubles for display. SetGains truncates them to int before sending
        /// them, so 0.5 goes back out as 0.
        /// </summary>
        public double FirstAxisMotorGain
        {
            get
            {
                return _firstAxisMotorGain;
            }
            set
            {
                SetProperty( ref _firstAxisMotorGain, value );
            }
        }
        public double SecondAxisMotorGain
        {
            get
            {
                return _secondAxisMotorGain;
            }
            set
            {
                SetProperty( ref _secondAxisMotorGain, value );
            }
        }
        public double ThirdAxisMotorGain
        {
            get
            {
                return _thirdAxisMotorGain;
            }
            set
            {
                SetProperty( ref _thirdAxisMotorGain, value );
            }
        }
        public double FourthAxisMotorGain
        {
            get
            {
                return _fourthAxisMotorGain;
            }
            set
            {
                SetProperty( ref _fourthAxisMotorGain, value );
            }
        }
        
        // Connection needed to know whether to display options.
        public bool MotionConnected
        {
            get
            {
                return _motionConnected;
            }
            
            set
            {
                SetProperty( ref _motionConnected, value );
                // The inverse is kept in step here, so the two properties stay opposite. Their
                // initial values, false and true, already agree with each other.
                MotionNotConnected = !_motionConnected;
            }
        }
        public bool MotionNotConnected
        {
            get
            {
                return _motionNotConnected;
            }
            
            set
            {
                SetProperty( ref _motionNotConnected, value );
            }
        }
        
        // Properties for axes' presence.
        public bool ThirdAxisSupported => _motionSystem.ThirdAxisSupported();
        public bool FourthAxisSupported => _motionSystem.FourthAxisSupported();
        /// <summary>
        /// The first two axes are always treated as present. GetMotorGains, SetGains and
        /// RestoreDefaults likewise handle indices 0 and 1 without any check.
        /// </summary>
        public bool IsAxis_1_Present => true;
        public bool IsAxis_2_Present => true;
        public bool IsAxis_3_Present => InstrumentConfiguration.Motion_System.ThirdAxisSupported();
        public bool IsAxis_4_Present => InstrumentConfiguration.Motion_System.FourthAxisSupported();
        
        // Properties for axes' names.
        public string Axis_1_Label => InstrumentConfiguration.Motion_FirstAxisName;
        public string Axis_2_Label => InstrumentConfiguration.Motion_SecondAxisName;
        public string Axis_3_Label => InstrumentConfiguration.Motion_ThirdAxisName;
        /// <summary>
        /// Only two motion systems name a fourth axis. Any other system shows "?".
        /// </summary>
        public string Axis_4_Label
        {
            get
            {
                switch ( InstrumentConfiguration.Motion_System )
                {
                    case MotionSystem.X_Y_Z_XPrime:
                        return "Cover";
                    case MotionSystem.X_Y_Z_ZPrime:
                        return "Xducer";
                    default:
                        return "?";
                }
            }
        }
        
        // Properties for the speeds for display, plus how many cells to use for the "Speed" string space at the start of the grid.
        public List<string> AxisSpeed
        {
            get => _axisSpeeds; set => SetProperty( ref _axisSpeeds, value );
        }
        public List<string> FastAxisSpeed
        {
            get => _fastAxisSpeeds; set => SetProperty( ref _fastAxisSpeeds, value );
        }
        /// <summary>
        /// One column for the "Speed" heading plus one per axis. For example, 3 axes give a span of
        /// 4.
        /// </summary>
        public int SpeedBorderColumnSpan {
            get {
                return 1 + InstrumentConfiguration.Motion_System.NumberOfAxes();
            }
        }
        
        // Tab changing.
        public void ActivateTab()
        {
            // If already activating the tab (i.e. getting re-activated), do nothing.
            if ( _activatingTab )
                return;
            
            // The flag is reset in finally, so an exception during setup cannot leave later
            // activations blocked.
            _activatingTab = true;
            try
            {
                // If connected, finish setting up.
                if ( ( _instrumentStatus.MotionConnected ).MotionSubsystemConnected() )
                {
                    // Gains are only read when the motion subsystem reports connected. Otherwise
                    // the gain properties keep their previous values.
                    GetMotorGains();
                }
                // A null token means no subscription is active. This check stops a second
                // activation from adding a duplicate handler.
                if ( _statusMotionConnectedChanged == null )
                {
                    // Add motion connected change subscription.
                    _statusMotionConnectedChanged = _eventAggregator.GetEvent<StatusMotionConnectedChanged>().Subscribe( ( MotionConnectionState motionConnected ) => MotionConnected = motionConnected.MotionSubsystemConnected(), ThreadOption.UIThread );
                    // The token's hash code is logged so this subscription can be matched with
                    // later log entries.
                    _logger.Info( $"{nameof( ManFieldMotorsViewModel )}.{nameof( ActivateTab )}(): _statusMotionConnectedChanged={_statusMotionConnectedChanged.GetHashCode()}" );
                }
                // The state is read directly after subscribing, so the display is correct even if
                // no change event follows.
                MotionConnected = ( _instrumentStatus.MotionConnected ).MotionSubsystemConnected();
            }
            finally
            {
                _activatingTab = false;
            }
        }
        /// <summary>
        /// The commands do not re-evaluate on their own. This must be called when the method
        /// execution state changes for their enabled state to follow it.
        /// </summary>
        public void UpdateTabUI()
        {
            DefaultsCommand.RaiseCanExecuteChanged();
            SetGainsCommand.RaiseCanExecuteChanged();
            LockDoorCommand.RaiseCanExecuteChanged();
            UnlockDoorCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Unsubscribing and nulling the token lets a later ActivateTab subscribe again. If no
        /// subscription exists, nothing changes, including ActiveControl.
        /// </summary>
        public void DeactivateTab()
        {
            if ( _statusMotionConnectedChanged != null )
            {
                // Remove Motion Connection Changed event.
                _eventAggregator.GetEvent<StatusMotionConnectedChanged>().Unsubscribe( _statusMotionConnectedChanged );
                _statusMotionConnectedChanged = null;
                ActiveControl = false;
            }
        }
        
        // Door locking.
        public bool IsDoorLockable => InstrumentConfiguration.Instrument_Cover.IsLockable();
        
        // Unlock the instrument door.
        private void Exec_UnlockDoor()
        {
            // The command is logged before the door state is written, so the attempt is recorded
            // even if the write throws.
            ExceptionHandler.ExecuteLogAndDisplayException( () =>
                                                           {
                // Unlocks the instrument door.
                UILogger.LogCommand( UICommand.ManField_UnlockDoor );
                _instrument.LockDoor = false;
                            }, _logger );
        }

        // Lock the instrument door.
        private void Exec_LockDoor()
        {
            // This mirrors Exec_UnlockDoor, only writing true instead of false.
            ExceptionHandler.ExecuteLogAndDisplayException( () =>
                                                           {
                // Locks the instrument door.
                UILogger.LogCommand( UICommand.ManField_LockDoor );
                _instrument.LockDoor = true;
                            }, _logger );
        }
        
        // Private variables.
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        
        private readonly IInstrument _instrument;
        private readonly IInstrumentStatus _instrumentStatus;
        private MotionSystem _motionSystem;
        /// <summary>
        /// The subscription token doubles as the "subscribed" flag that ActivateTab and
        /// DeactivateTab test.
        /// </summary>
        private SubscriptionToken _statusMotionConnectedChanged;
        
        private List<double> _motorGains;
        private string _firstAxisLabel;
        private string _secondAxisLabel;
        private string _thirdAxisLabel;
        private string _fourthAxisLabel;
        private double _firstAxisMotorGain;
        private double _secondAxisMotorGain;
        private double _thirdAxisMotorGain;
        private double _fourthAxisMotorGain;
        
        // Property resources for the speeds of each axis.
        private List<string> _axisSpeeds = new();
        private List<string> _fastAxisSpeeds = new();
        
        /// <summary>
        /// This is a guard against ActivateTab being re-entered while it is still running.
        /// </summary>
        private bool _activatingTab = false;
        
        private bool _motionConnected = false;
        private bool _motionNotConnected = true;
        
        // Checks if commands can currently execute.
        private bool CanExec_MotorsCommand()
        {
            // Every motor and door command is available only while no method is executing.
            return _instrumentStatus.CurrentMethodState.IsntExecuting();
        }
        
        // Gets the current motor gains.
        private void GetMotorGains()
        {
            ExceptionHandler.ExecuteLogAndDisplayException( () =>
                                                           {
                List<int> rtrnGains = new List<int>();
                // The returned list replaces the empty list created on the previous line. It is
                // expected to hold at least two entries, one per axis.
                rtrnGains = _instrument.AmplifierGains;
                _logger.Info( "GetMotorGains(" + string.Join( ", ", rtrnGains ) + ")" );

                // Record in UI elements.
                FirstAxisMotorGain = ConvertGain( rtrnGains[0] );
                SecondAxisMotorGain = ConvertGain( rtrnGains[1] );
                // Here the axis count comes from Motion_NumberOfAxes. SetGains and RestoreDefaults
                // decide on axes 3 and 4 with ThirdAxisSupported and FourthAxisSupported instead.
                if ( InstrumentConfiguration.Motion_NumberOfAxes > 2 )
                {
                    ThirdAxisMotorGain = ConvertGain( rtrnGains[2] );

                    if ( InstrumentConfiguration.Motion_NumberOfAxes > 3 )
                        FourthAxisMotorGain = ConvertGain( rtrnGains[3] );
                }
                            }, _logger );
        }
        
        // Converts a gain for display, as needed.
        private double ConvertGain( int gain )
        {
            // A raw gain of 0 is shown as 0.5, and any other integer passes through unchanged. For
            // example, 0 becomes 0.5 and 2 stays 2.
            return ( gain is 0 ? 0.5f : gain );
        }
        
        // Sets the new motor gains (from User Input).
        private void SetGains()
        {
            // The user's choices are logged first, keyed by the stripped axis labels, and only
            // then sent to the instrument as a new integer list.
            ExceptionHandler.ExecuteLogAndDisplayException( () =>
                                                           {
                // Set motion amplifiers.
                Dictionary<string, object> dictionary = new()
                {
                    { ConvertLabelToUILoggerParameter( FirstAxisLabel ), FirstAxisMotorGain },
                    { ConvertLabelToUILoggerParameter( SecondAxisLabel ), SecondAxisMotorGain },
                };
                ThirdAxisSupported.ExecuteIfTrue( () => dictionary.Add( ConvertLabelToUILoggerParameter( ThirdAxisLabel ), ThirdAxisMotorGain ) );
                FourthAxisSupported.ExecuteIfTrue( () => dictionary.Add( ConvertLabelToUILoggerParameter( FourthAxisLabel ), FourthAxisMotorGain ) );
                UILogger.LogDictionary( UICommand.ManField_SetMotorGains, dictionary );

                // The cast truncates each gain. For example, 0.5, 1 and 2 become 0, 1 and 2, which
                // ConvertGain turns back into 0.5, 1 and 2 on the next read.
                List<int> gains = new()
                {
                    (int) FirstAxisMotorGain,
                    (int) SecondAxisMotorGain,
                };
                // The list grows only for supported axes, so its length matches the axis count: 2,
                // 3 or 4.
                ThirdAxisSupported.ExecuteIfTrue( () => gains.Add( (int) ThirdAxisMotorGain ) );
                FourthAxisSupported.ExecuteIfTrue( () => gains.Add( (int) FourthAxisMotorGain ) );
                // The whole list is assigned in one step rather than one axis at a time.
                _instrument.AmplifierGains = gains;
                            }, _logger );
        }
        
        // Restores the default motor gains (from the instrument configuration).
        private void RestoreDefaults()
        {
            // The configured defaults are logged and then copied into the gain properties. Nothing
            // here writes to _instrument, so the instrument keeps its current gains until SetGains
            // runs.
            ExceptionHandler.ExecuteLogAndDisplayException( () =>
                                                           {
                // Set motion amplifiers.
                Dictionary<string, object> dictionary = new()
                {
                    { ConvertLabelToUILoggerParameter( FirstAxisLabel ), InstrumentConfiguration.Motion_AxisGains[0] },
                    { ConvertLabelToUILoggerParameter( SecondAxisLabel ), InstrumentConfiguration.Motion_AxisGains[1] },
                };
                ThirdAxisSupported.ExecuteIfTrue( () => dictionary.Add( ConvertLabelToUILoggerParameter( ThirdAxisLabel ), InstrumentConfiguration.Motion_AxisGains[2] ) );
                FourthAxisSupported.ExecuteIfTrue( () => dictionary.Add( ConvertLabelToUILoggerParameter( FourthAxisLabel ), InstrumentConfiguration.Motion_AxisGains[3] ) );
                UILogger.LogDictionary( UICommand.ManField_RestoreMotorDefaults, dictionary );

                // The configured gains are assigned without going through ConvertGain, so they
                // need to be values from MotorGains to match a display choice.
                FirstAxisMotorGain = InstrumentConfiguration.Motion_AxisGains[0];
                SecondAxisMotorGain = InstrumentConfiguration.Motion_AxisGains[1];
                ThirdAxisSupported.ExecuteIfTrue( () => ThirdAxisMotorGain = InstrumentConfiguration.Motion_AxisGains[2] );
                FourthAxisSupported.ExecuteIfTrue( () => FourthAxisMotorGain = InstrumentConfiguration.Motion_AxisGains[3] );
                            }, _logger );
        }
        
        // Converts a label for use with UILogger (removes colon and spaces).
        private string ConvertLabelToUILoggerParameter( string label )
        {
            // For example, an axis label "Z Motor Gain:" becomes "ZMotorGain".
            return label.Replace( " ", "" ).Replace( ":", "" );
        }
    }
}
