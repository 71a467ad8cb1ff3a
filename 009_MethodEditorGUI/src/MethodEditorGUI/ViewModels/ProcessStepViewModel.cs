/*
 * Edits one process step: dither radii on three axes, dither speed, pause duration and the sample
 * positions it treats, each loaded from tag defaults or from an existing ProcessStep. Every setter
 * stores the value, validates it through the tag named in its ParameterAttribute and raises change
 * notifications, all inside the exception handler. Commands open position and dither dialogs that
 * write back through these properties and flag the shared editor view model as changed. CreateStep
 * packs the current values, trimmed to the holder size, into an executable ProcessStep.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using MethodEditorGUI.Helpers;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace MethodEditorGUI.ViewModels
{
    public class ProcessStepViewModel : CompositeStepViewModel, IClickable
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Backing fields for the ParameterAttribute properties; write them through the properties
        /// so validation and notifications run.
        /// </summary>
        private float _aDitherRadius;
        private float _bDitherRadius;
        private float _cDitherRadius;
        private float _ditherSpeed;
        private float _pauseDuration;

        public override string DisplayName
        {
            get { return "Process"; }
        }

        public SolidColorBrush PanelColor { get; set; }

        public DelegateCommand AllSamplesCommand { get; set; }

        public DelegateCommand SelectPositionsCommand { get; set; }

        public DelegateCommand EditCommand { get; set; }

        [ParameterAttribute("Process.ADither")]
        public float ADitherRadius
        {
            get { return _aDitherRadius; }
            set
            {
                // Runs inside ExceptionHandler.ExecuteLogAndDisplayException with this class's
                // logger, so an exception from ValidateParameter goes to that handler.
                // HasDithering is also raised because it is derived from this radius. The B, C and
                // speed setters follow the same pattern.
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    _aDitherRadius = value;
                    ValidateParameter(value, nameof(ADitherRadius));
                    RaisePropertyChanged(nameof(ADitherRadius));
                    RaisePropertyChanged(nameof(HasDithering));
                }
                , _logger);
            }
        }

        [ParameterAttribute("Process.BDither")]
        public float BDitherRadius
        {
            get { return _bDitherRadius; }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    _bDitherRadius = value;
                    ValidateParameter(value, nameof(BDitherRadius));
                    RaisePropertyChanged(nameof(BDitherRadius));
                    RaisePropertyChanged(nameof(HasDithering));
                }
                , _logger);
            }
        }

        [ParameterAttribute("Process.CDither")]
        public float CDitherRadius
        {
            get { return _cDitherRadius; }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    _cDitherRadius = value;
                    ValidateParameter(value, nameof(CDitherRadius));
                    RaisePropertyChanged(nameof(CDitherRadius));
                    RaisePropertyChanged(nameof(HasDithering));
                }
                , _logger);

            }
        }

        [ParameterAttribute("Process.Speed")]
        public float DitherSpeed
        {
            get { return _ditherSpeed; }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    _ditherSpeed = value;
                    ValidateParameter(value, nameof(DitherSpeed));
                    RaisePropertyChanged(nameof(DitherSpeed));
                    RaisePropertyChanged(nameof(HasDithering));
                }
                , _logger);
            }
        }

        [ParameterAttribute("Process.PauseDuration")]
        public float PauseDuration
        {
            get { return _pauseDuration; }
            set 
            { 
                // Pause duration plays no part in HasDithering, so only its own name is raised.
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    _pauseDuration = value;
                    ValidateParameter(value, nameof(PauseDuration));
                    RaisePropertyChanged(nameof(PauseDuration));
                }
                , _logger);
            }
        }

        /// <summary>
        /// True only when at least one radius and the speed are positive. A=0.5, B=0, C=0 with
        /// speed 0 gives false, and the same radii with speed 2 give true.
        /// </summary>
        public bool HasDithering
        {
            get { return (
                    ADitherRadius > 0 || 
                    BDitherRadius > 0 || 
                    CDitherRadius > 0) && 
                    DitherSpeed > 0; }
        }

        /// <summary>
        /// Positions chosen for this step; entries added by AllSamples or SelectPositions carry no
        /// barcode. It may hold positions outside the current holder size, which CreateStep filters
        /// out.
        /// </summary>
        public List<HolderInfo> SampleLocations { get; set; } = new List<HolderInfo>();

        /// <summary>
        /// Flips on every AllSamples call, so odd calls select every column and even calls clear
        /// them.
        /// </summary>
        private bool toggleAllSamples = false;

        public ProcessStepViewModel(CompositeStepViewModel parent) : base(parent)
        {
            AllSamplesCommand = new DelegateCommand(AllSamples);
            SelectPositionsCommand = new DelegateCommand(SelectPositions);
            EditCommand = new DelegateCommand(Edit);
            // Defaults come from TagLookup, keyed by this view model and the property name. They
            // go through the setters, so they are validated like user input.
            ADitherRadius = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, nameof(ADitherRadius)));
            BDitherRadius = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, nameof(BDitherRadius)));
            CDitherRadius = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, nameof(CDitherRadius)));
            DitherSpeed = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, nameof(DitherSpeed)));
            // The cast to uint drops any fraction of the default, so 2.7 becomes 2 before it is
            // stored as a float.
            PauseDuration = (uint)Convert.ToSingle(TagLookup.Singleton.GetDefault(this, nameof(PauseDuration)));
        }

        public bool HasMultipleColumns
        {
            get
            {
                return InstrumentConfiguration.HasMultipleColumns;
            }
        }

        public bool UsesPlatePositionSelector
        {
            get
            {
                return InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line;
            }
        }

        /// <summary>
        /// Sample selection is offered only for a line transducer on an instrument configured with
        /// multiple columns.
        /// </summary>
        public bool CanSelectSamples
        {
            get
            {
                return InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line && HasMultipleColumns;
            }
            
        }

        /// <summary>
        /// Runs the parent-only constructor first, so tag defaults are set and then replaced by the
        /// step's values.
        /// </summary>
        public ProcessStepViewModel(ProcessStep step, CompositeStepViewModel parent) : this(parent)
        {
            //This has to be a copy because it has to be able to be edited without affecting the original
            SampleLocations = new List<HolderInfo>(step.SampleLocations);
            ADitherRadius = step.ADitherRadius;
            BDitherRadius = step.BDitherRadius;
            CDitherRadius = step.CDitherRadius;
            DitherSpeed = step.DitherSpeed;
            PauseDuration = step.DitherPauseDuration;
        }

        /// <summary>
        /// Accepts only children that report they can be placed inside a process.
        /// </summary>
        public override bool CanHaveChild(StepViewModel possibleChild)
        {
            return possibleChild.CanBeInProcess();
        }

        protected override void AddChild()
        {
            // Records this process as the editor's ParentStepVM before showing the new-step
            // dialog, which offers repeat, treatment, delay and prompt steps.
            MethodEditorUserControlViewModel.ParentStepVM = this;
            var dialog = new NewStepViewModel
            {
                IsRepeatVisible = true,
                IsTreatmentVisible = true,
                IsDelayVisible = true,
                IsPromptVisible = true
            };
            StaticDialogBoxManager.ShowDialog(dialog);
        }

        protected override Step CreateStep(IEnumerable<Step> children)
        {
            // Positions beyond the editor's current column or row count are left out of the built
            // step but kept in SampleLocations. With 12 columns and 8 rows, a position in column
            // 13 or row 9 is dropped.
            var vm = MethodEditorUserControlViewModel;
            var numberColumns = vm.NumberOfColumns;
            var numberRows = vm.NumberOfRows;

            var sampleLocations = SampleLocations
                .Where(holderInfo => holderInfo.Position.GetColumnNumber() <= numberColumns && holderInfo.Position.GetRowNumber() <= numberRows)
                .ToList();
            return new ProcessStep(children, sampleLocations, ADitherRadius, BDitherRadius, CDitherRadius, DitherSpeed, PauseDuration);
        }

        public override void Click()
        {
            MethodEditorUserControlViewModel.Click(this);
        }

        private void AllSamples()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // Only line transducers are handled; any other shape throws NotSupportedException,
                // which the surrounding handler receives.
                if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line)
                {
                    List<HolderPosition> toggleOnList = new List<HolderPosition>();
                    // The list is cleared before the branch, so the deselect path leaves it empty
                    // and the select path rebuilds it from scratch.
                    SampleLocations.Clear();
                    // The assignment flips the flag and tests the new value in one expression.
                    if ((toggleAllSamples = !toggleAllSamples) == true)
                    {
                        // Adds one entry per column position for the editor's column count, with
                        // no barcode, and mirrors the same positions into the plate diagram.
                        foreach (var holderColumnPosition in HolderColumnPositionHelper.GetAllHolderColumnPositions(MethodEditorUserControlViewModel.NumberOfColumns))
                        {
                            toggleOnList.Add(holderColumnPosition.ToHolderPosition());
                            SampleLocations.Add(new HolderInfo(holderColumnPosition, default(string)));
                        }

                        MethodEditorUserControlViewModel.SetPlateDiagramPositions(toggleOnList);
                    }
                    else
                    {
                        MethodEditorUserControlViewModel.ClearPlateDiagram(true);
                    }
                    MethodEditorUserControlViewModel.ChangesMade = true;
                }
                else
                {
                    throw new NotSupportedException("AllSamples currently only works with Line transducers");
                }
            }
            , _logger);
        }

        private void SelectPositions()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                IEnumerable<HolderPosition> holderPositions = SampleLocations.Select(holderInfo => holderInfo.Position);
                var plate = MethodEditorUserControlViewModel.CurrentHolder as Plate;
                // Both the 384 and 1536 flags are false when the current holder is not a Plate.
                var is384 = plate != null && plate.Is384;
                var is1536 = plate != null && plate.Is1536;
                var dialog = new PlatePositionSelectorViewModel(MethodEditorUserControlViewModel.NumberOfColumns, MethodEditorUserControlViewModel.NumberOfRows, holderPositions, is384, is1536);
                // Cancelling leaves SampleLocations untouched. Accepting replaces it, refreshes
                // the sample display, flags changes and tells the editor the treatment time
                // changed.
                if (StaticDialogBoxManager.ShowDialog(dialog) == true)
                {
                    var selectedHolderPositions = dialog.GetHolderPositions();
                    SampleLocations.Clear();
                    SampleLocations.AddRange(selectedHolderPositions.Select(holderPosition => new HolderInfo(holderPosition, default(string))));
                    MethodEditorUserControlViewModel.RefreshSamplesDisplay();
                    MethodEditorUserControlViewModel.ChangesMade = true;
                    MethodEditorUserControlViewModel.TreatmentTimeChanged();
                }
            }
            , _logger);
        }

        public override StepViewModel Copy()
        {
            // Built with the parent-only constructor, so defaults are applied first and then
            // overwritten with this step's values.
            var newStep = new ProcessStepViewModel(Parent);
            newStep.ADitherRadius = this.ADitherRadius;
            newStep.BDitherRadius = this.BDitherRadius;
            newStep.CDitherRadius = this.CDitherRadius;
            newStep.DitherSpeed = this.DitherSpeed;
            newStep.PauseDuration = this.PauseDuration;
            // Each HolderInfo is recreated from its position and barcode, so editing the copy's
            // list or its entries does not touch this step's.
            newStep.SampleLocations = new List<HolderInfo>(SampleLocations.Select(hi => new HolderInfo(hi.Position, hi.Barcode)));
            newStep.CopyStepViewModels(this);

            return newStep;
        }

        private void Edit()
        {
            // Each current value is formatted with its tag's FormatDecimal for display. The dialog
            // starts with ApplyToAllSteps off and ChangesMade cleared.
            var dialog = new DitherParametersViewModel(MethodEditorUserControlViewModel, false)
            {
                ARadius = TagLookup.Singleton.GetTag(this, nameof(ADitherRadius)).FormatDecimal(ADitherRadius),
                BRadius = TagLookup.Singleton.GetTag(this, nameof(BDitherRadius)).FormatDecimal(BDitherRadius),
                CRadius = TagLookup.Singleton.GetTag(this, nameof(CDitherRadius)).FormatDecimal(CDitherRadius),
                PauseDuration = TagLookup.Singleton.GetTag(this, nameof(PauseDuration)).FormatDecimal(PauseDuration),
                Speed = TagLookup.Singleton.GetTag(this, nameof(DitherSpeed)).FormatDecimal(DitherSpeed),
                ApplyToAllSteps = false
            };
            dialog.ChangesMade = false;
            if (StaticDialogBoxManager.ShowDialog(dialog) == true)
            {
                // Values are parsed back with ToSingle and assigned through the setters, so each
                // is validated and announced; nothing changes on cancel.
                ADitherRadius = dialog.ARadius.ToSingle(0f);
                BDitherRadius = dialog.BRadius.ToSingle(0f);
                CDitherRadius = dialog.CRadius.ToSingle(0f);
                PauseDuration = dialog.PauseDuration.ToSingle(0f);
                DitherSpeed = dialog.Speed.ToSingle(0f);
                ChangesMade = true;
                // Pushes the same five values to every process step in the method, this one
                // included. The visitor returns false, so the walk never stops early.
                if (dialog.ApplyToAllSteps)
                {
                    MethodEditorUserControlViewModel.MethodPseudoStepViewModel.VisitStepVMs(stepViewModel => {
                        if (stepViewModel is ProcessStepViewModel processStepViewModel)
                        {
                            processStepViewModel.ADitherRadius = ADitherRadius;
                            processStepViewModel.BDitherRadius = BDitherRadius;
                            processStepViewModel.CDitherRadius = CDitherRadius;
                            processStepViewModel.PauseDuration = PauseDuration;
                            processStepViewModel.DitherSpeed = DitherSpeed;
                        }
                        return false;
                    });
                }
            }

        }

        public override ParameterValidationResult ComputeParameterValidation(string tagName, object value)
        {
            switch (tagName)
            {
                // Only the three dither radii are checked against the editor's current holder;
                // speed, pause duration and other tags go to the base rule.
                case "Process.ADither":
                case "Process.BDither":
                case "Process.CDither":
                    return ParameterValidation.ValidateDither(MethodEditorUserControlViewModel.CurrentHolder, value, tagName);
            }
            return base.ComputeParameterValidation(tagName, value);
        }

    }
}
