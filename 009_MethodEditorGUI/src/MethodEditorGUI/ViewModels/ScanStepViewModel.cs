/*
 * Backs one scan step in the method editor: a move across plate positions from a start to an end
 * location, at a set speed, with optional dithering and a scan direction. A step is built either
 * with tag defaults or from a saved ScanStep. It is edited through its properties and a dither
 * dialog, and turned back into a ScanStep by ConvertToStep, where the positions are fitted to the
 * current plate size. Property setters run through the exception handler, which logs and shows
 * errors. They validate values and mark the shared editor as changed, so the Save toolbar follows
 * edits. Bidirectional scanning is kept only while the step sits under a RepeatStepViewModel.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using MethodEditorGUI.Helpers;
using MethodEditorGUI.Views;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Windows;

namespace MethodEditorGUI.ViewModels
{
    public class ScanStepViewModel : AFAStepViewModel, IClickable
    {
        public override string DisplayName { get { return "Scan"; } }

        private HolderPosition _startLocation;
        private HolderPosition _endLocation;
        private string _speed;
        private float _bDitherRadius;
        private float _ditherSpeed;
        private ScanDirection _scanDirection;
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Builds a new step from the tag defaults. The base constructor has already run the Parent
        /// override, so ScanDirection is set once more here to Forward.
        /// </summary>
        public ScanStepViewModel(CompositeStepViewModel parent)
            : base(parent)
        {
            EditCommand = new DelegateCommand(Edit);
            BDitherRadius = System.Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "BDitherRadius"));
            DitherSpeed = System.Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "DitherSpeed"));
            ScanDirection = ScanDirection.Forward;
        }

        /// <summary>
        /// Loads a saved step. The AFA fields are formatted with each tag's decimal formatting, so
        /// they appear in the editor the same way as typed values.
        /// </summary>
        public ScanStepViewModel(ScanStep step, CompositeStepViewModel parent)
            : base(parent)
        {
            EditCommand = new DelegateCommand(Edit);

            Speed = TagLookup.Singleton.GetTag(this, "Speed").FormatDecimal(step.Speed);
            CPB = step.CPB.ToString();
            DF = step.DF.ToString();
            PIP = TagLookup.Singleton.GetTag(this, "PIP").FormatDecimal(step.PIP);
            AIP = TagLookup.Singleton.GetTag(this, "AIP").FormatDecimal(step.AIP);

            StartLocation = step.StartPosition;
            EndLocation = step.EndPosition;
            BDitherRadius = step.BDitherRadius;
            DitherSpeed = step.DitherSpeed;
            ScanDirection = step.ScanDirection;
        }

        public override void Click()
        {
            MethodEditorUserControlViewModel.Click(this);
        }

        /// <summary>
        /// Turns the view model into a ScanStep. Text fields are parsed with 0 as the default, so a
        /// field that is blank or cannot be parsed is given 0 rather than causing an error.
        /// </summary>
        public override Step ConvertToStep()
        {
            // validate the positions with the current number of rows and columns
            int numCols = MethodEditorUserControlViewModel.NumberOfColumns;
            int numRows = MethodEditorUserControlViewModel.NumberOfRows;

            // If the start lies outside a plate of numCols by numRows, both ends become None, and
            // the step then has no positions at all. A valid start keeps its end, fitted to the
            // plate by TrimToPlateSize.
            HolderPosition startPosition = StartLocation.NoneIfNotInPlateSize(numCols, numRows);
            HolderPosition endPosition = (startPosition == HolderPosition.None) ? HolderPosition.None :
                EndLocation.TrimToPlateSize(numCols, numRows);

            ScanStep ss = new ScanStep()
            {
                Speed = Speed.ToSingle(0.0f)
            };

            ss.CPB = CPB.ToUInt32(0);
            ss.DF = DF.ToUInt32(0);
            ss.PIP = PIP.ToSingle(0.0f);
            ss.BDitherRadius = BDitherRadius;
            ss.DitherSpeed = DitherSpeed;
            ss.StartPosition = startPosition;
            ss.EndPosition = endPosition;
            ss.ScanDirection = ScanDirection;

            return ss;
        }

        public List<HolderInfo> SampleLocations { get; set; } = new List<HolderInfo>();

        /// <summary>
        /// Creates the copy through the default constructor, which sets the defaults, and then
        /// overwrites every edited field with this step's values.
        /// </summary>
        public override StepViewModel Copy()
        {
            ScanStepViewModel result = new ScanStepViewModel(Parent);
            result.Speed = Speed;
            result.PIP = PIP;
            result.CPB = CPB;
            result.DF = DF;
            result.AIP = AIP;
            result.StartLocation = StartLocation;
            result.EndLocation = EndLocation;
            result.BDitherRadius = BDitherRadius;
            result.DitherSpeed = DitherSpeed;
            result.ScanDirection = ScanDirection;

            return result;
        }

        /// <summary>
        /// Opens the dither dialog with the current values formatted as text. The bidirectional
        /// option is enabled only when the step's parent is a repeat step.
        /// </summary>
        void Edit()
        {
            bool isRepeatStepVM = Parent is RepeatStepViewModel;

            DitherParametersScanViewModel vm = new DitherParametersScanViewModel(MethodEditorUserControlViewModel)
            {
                BRadius = TagLookup.Singleton.GetTag(this, "BDitherRadius").FormatDecimal(BDitherRadius),
                Speed = TagLookup.Singleton.GetTag(this, "DitherSpeed").FormatDecimal(DitherSpeed),
                ApplyToAllSteps = false,
                IsBidirectionalEnabled = isRepeatStepVM,
                IsBidirectional = IsBidirectional,
            };

            // Clears the dialog's change flag after the initializer has set its properties, so
            // that only edits made by the user count.
            vm.ChangesMade = false;

            bool? result = StaticDialogBoxManager.ShowDialog(vm, typeof(DitherParametersView));
            if (result == true)
            {
                // Values that cannot be parsed fall back to 0.0, and HasDithering then becomes
                // false.
                BDitherRadius = vm.BRadius.ToSingle(0.0f);
                DitherSpeed = vm.Speed.ToSingle(0.0f);
                ScanDirection = vm.IsBidirectional ? ScanDirection.Alternate : ScanDirection.Forward;

                ChangesMade = true;

                if (vm.ApplyToAllSteps)
                {
                    // apply these properties to all other scan steps
                    MethodEditorUserControlViewModel.MethodPseudoStepViewModel.VisitStepVMs((StepViewModel stepViewModel) =>
                    {
                        ScanStepViewModel scanStepViewModel = stepViewModel as ScanStepViewModel;
                        if (scanStepViewModel != null)
                        {
                            scanStepViewModel.BDitherRadius = BDitherRadius;
                            scanStepViewModel.DitherSpeed = DitherSpeed;
                            scanStepViewModel.ScanDirection = scanStepViewModel.Parent is RepeatStepViewModel ? ScanDirection : ScanDirection.Forward;
                        }
                        return false;
                    });
                }
            }
        }

        #region PROPERTY OVERRIDES
        public DelegateCommand EditCommand { get; set; }

        /// <summary>
        /// Raises DitherValidationError along with the base flag, because that property is worked
        /// out from the same error dictionary and has no setter of its own.
        /// </summary>
        public override bool ValidationError
        {
            get
            {
                return base.ValidationError;
            }
            set
            {
                base.ValidationError = value;

                RaisePropertyChanged("DitherValidationError");
            }
        }

        public bool DitherValidationError
        {
            get
            {
                // True when either dither key has a recorded validation error.
                return _validationErrors.ContainsKey("BDitherRadius") || _validationErrors.ContainsKey("DitherSpeed");
            }
        }

        public HolderPosition StartLocation
        {
            get { return _startLocation; }
            set
            {
                // Marks the whole editor as changed only when the position really differs, so
                // setting the same value again does not enable Save.
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    if (_startLocation != value)
                    {
                        _startLocation = value;
                        RaisePropertyChanged(nameof(StartLocation));
                        MethodEditorUserControlViewModel.ChangesMade = true;
                    }
                }, _logger);
            }
        }

        public HolderPosition EndLocation
        {
            get { return _endLocation; }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    if (_endLocation != value)
                    {
                        _endLocation = value;
                        RaisePropertyChanged("EndLocation");
                        ChangesMade = true;
                    }
                }, _logger);
            }
        }

        [Parameter("Scan.Speed")]
        public string Speed
        {
            get { return _speed; }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    // Trims the text before comparing it. SetProperty returns true only for a new
                    // value, so validation and the change flag run only on a real edit.
                    value = value.TrimIfNotNull();
                    if (SetProperty(ref _speed, value))
                    {
                        ValidateParameter(value, "Speed");
                        ChangesMade = true;
                    }
                }, _logger);
            }
        }

        [Parameter("Scan.BDitherRadius")]
        public float BDitherRadius
        {
            get { return _bDitherRadius; }
            set
            {
                // Stores the value and validates it without first checking for a change. It raises
                // HasDithering because that property depends on this value.
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    _bDitherRadius = value;
                    ValidateParameter(value, "BDitherRadius");

                    RaisePropertyChanged("BDitherRadius");
                    RaisePropertyChanged("HasDithering");
                }, _logger);
            }
        }

        [Parameter("Scan.DitherSpeed")]
        public float DitherSpeed
        {
            get { return _ditherSpeed; }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    _ditherSpeed = value;
                    ValidateParameter(value, "DitherSpeed");

                    RaisePropertyChanged("DitherSpeed");
                    RaisePropertyChanged("HasDithering");
                }, _logger);
            }
        }

        public bool HasDithering
        {
            get
            {
                // Both values must be positive. For example, a radius of 0.5 with a speed of 0
                // gives false.
                return BDitherRadius > 0 && DitherSpeed > 0;
            }
        }

        public ScanDirection ScanDirection
        {
            get { return _scanDirection; }
            set
            {
                _scanDirection = value;
                RaisePropertyChanged("ScanDirection");
                RaisePropertyChanged("IsBidirectional");
            }
        }

        public override CompositeStepViewModel Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                base.Parent = value;
                // Outside a repeat step the direction is always forced back to Forward.
                // Inside a repeat step the current direction is kept.
                ScanDirection = Parent is RepeatStepViewModel ? ScanDirection : ScanDirection.Forward;
            }
        }

        public bool IsBidirectional
        {
            get { return ScanDirection == ScanDirection.Alternate; }
        }

        public bool CanSelectSamples
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region PARAMETER VALIDATION
        /// <summary>
        /// Only the dither radius is checked against the editor's current holder. Every other tag,
        /// DitherSpeed included, uses the base validation.
        /// </summary>
        public override ParameterValidationResult ComputeParameterValidation(string tagName, object value)
        {
            switch (tagName)
            {
                case "Scan.BDitherRadius":
                    {
                        return ParameterValidation.ValidateDither(
                            MethodEditorUserControlViewModel.CurrentHolder, value, tagName);
                    }
                default:
                    {
                        return base.ComputeParameterValidation(tagName, value);
                    }
            }
        }
        #endregion
    }
}
