/*
 * Backs a WPF detail panel for one method-run history record. Setting SelectedHistory stores the
 * record, resets any measurement state other than Success to NotLoaded and, for plate holders,
 * sets up the plate diagram and its height. Choosing a node in the method tree then fills the step
 * table and the dither fields from that item. Step view models are cached per step detail, so
 * later power-display changes can refresh the same instances. Sample-selection events from the
 * event aggregator highlight columns or wells on the plate diagram.
 */
namespace Taldarix.SonoLab.UI.History
{
    using Common;
    using Common.Events;
    using Common.Exceptions;
    using Common.Helpers;
    using Common.History;
    using Common.Interfaces;
    using SonoLab.History;
    using PlateDiagram;
    using Prism.Commands;
    using Prism.Events;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Taldarix.SonoLab.UI.ViewModels;
    using Unity;

    public class HistoryDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Heights used for the plate diagram: a plate with exactly one effective column gets the
        /// short height, any other plate gets the tall one.
        /// </summary>
        private const int MULTI_COLUMN_PLATE_DISPLAY_HEIGHT = 360;
        private const int SINGLE_COLUMN_PLATE_DISPLAY_HEIGHT = 80;

        private IHistoryData _selectedHistory;
        /// <summary>
        /// Token kept from the HistorySelectionChanged subscription; the power-display
        /// subscription's token is not kept.
        /// </summary>
        private readonly SubscriptionToken _sampleSelectionChanged;
        protected string _xDither;
        protected string _yDither;
        protected string _zDither;
        protected string _ditherSpeed;
        protected string _ditherPause;

        private readonly IPowerDisplayManager _powerDisplayManager;

        private HistoryViewModel _historyViewModel;

        public HistoryDetailViewModel(IPowerDisplayManager powerDisplayManager)
        {
            _powerDisplayManager = powerDisplayManager;
            // Both subscriptions are made here, so events can reach this instance as soon as it is
            // constructed, even before a history is selected.
            ToggleOverviewTableVisibilityCommand = new DelegateCommand(Execute_ToggleOverviewTableVisible);
            _sampleSelectionChanged = _eventAggregator.GetEvent<HistorySelectionChanged>().Subscribe(HandleSampleSelectionChanged);
            _eventAggregator.GetEvent<StatusPowerDisplayChanged>().Subscribe(HandlePowerDisplayChanged);
        }

        

        #region power display event handlers
        
        /// <summary>
        /// Runs when the power display mode changes. The HistoryViewModel is resolved from the
        /// Unity container on first use and then reused. Step powers and the label refresh only
        /// while that view model reports the detail panel as visible.
        /// </summary>
        private void HandlePowerDisplayChanged()
        {
            if (_historyViewModel == null)
            {
                _historyViewModel = UnityContainerSingleton.Instance.Resolve<HistoryViewModel>();
            }
            if (_historyViewModel.IsHistoryDetailsVisible)
            {
                RefreshPower();
                RefreshPowerLevelLabel();
            }
        }

        
        internal void RefreshPowerLevelLabel()
        {
            RaisePropertyChanged("PowerLevelLabel");
        }
        #endregion
        /// <summary>
        /// Shows one method-tree item. Does nothing if no history is selected. Runs under a wait
        /// cursor, and any exception is logged and then rethrown to the caller.
        /// </summary>
        public void MethodTreeItemSelected(IHistoryMethodItem itemSelected)
        {
            if (_selectedHistory == null) return;
            UIHelpers.UseWaitCursor(() =>
            {
                ExceptionHandler.ExecuteAndLogException(() =>
                {
                    // The item is stored on the history before its StepDetails are read, so the
                    // loop below enumerates the step details of the history after this assignment.
                    _selectedHistory.SelectedMethodItem = itemSelected;
                    var vms = new List<StepDetailViewModel>(itemSelected.StepDetails.Count);
                    var acousticEfficiency = SelectedHistory.InstrumentSummary.AcousticEfficiency;

                    // Each detail goes through the cache, so choosing an item again reuses the
                    // existing view models instead of creating new ones.
                    foreach (IStepDetail detail in _selectedHistory.StepDetails)
                    {
                        vms.Add(GetViewModelForStep(detail, acousticEfficiency));
                    }
                    // The new list is built in full before the bound collection is cleared, so an
                    // exception while creating a view model leaves the old rows in place.
                    StepDetailViewModels.Clear();
                    StepDetailViewModels.AddRange(vms);

                    // The X column is hidden only for the YDither_Z motion system; for None it
                    // stays visible and shows "-".
                    XAxisPresent = itemSelected.DitherParameters.InstrumentMotionSystem != MotionSystem.YDither_Z;
                    DitherSpeed = itemSelected.DitherParameters.DitherSpeed;
                    DitherPause = itemSelected.DitherParameters.DitherPause;
                    // Maps the generic A/B/C axis dither values onto X/Y/Z. For YDither_Z, A goes
                    // to Y and B goes to Z. For X_Y_Z_XPrime and any other value, A goes to X, B
                    // to Y and C to Z. For None all three show "-".
                    switch (itemSelected.DitherParameters.InstrumentMotionSystem)
                    {
                        case MotionSystem.YDither_Z:
                            XDither = "-";
                            YDither = itemSelected.DitherParameters.AAxisDither;
                            ZDither = itemSelected.DitherParameters.BAxisDither;
                            break;
                        case MotionSystem.None:
                            XDither = "-";
                            YDither = "-";
                            ZDither = "-";
                            break;
                        case MotionSystem.X_Y_Z_XPrime:
                        default:
                            XDither = itemSelected.DitherParameters.AAxisDither;
                            YDither = itemSelected.DitherParameters.BAxisDither;
                            ZDither = itemSelected.DitherParameters.CAxisDither;
                            break;
                    }

                }, _logger, rethrow: true);
            });
        }

        /// <summary>
        /// Cache of step view models keyed by step detail. Entries are only added, never removed,
        /// so they outlive a change of selected history.
        /// </summary>
        readonly Dictionary<IStepDetail, StepDetailViewModel> _stepViewModelLookup = new Dictionary<IStepDetail, StepDetailViewModel>();

        /// <summary>
        ///  Check to see if there is already a StepDetailViewModel for the passed IStepDetail
        ///   in the lookup _stepViewModelLookup. If so, return that. Otherwise, create one and add to the lookup.
        /// </summary>
        
        StepDetailViewModel GetViewModelForStep(IStepDetail detail, float acousticEfficiency)
        {
            if (!_stepViewModelLookup.ContainsKey(detail))
            {
                _stepViewModelLookup.Add(detail, CreateViewModelFromStep(detail, acousticEfficiency));
            }
            return _stepViewModelLookup[detail];

        }

        /// <summary>
        ///  Create VM for passed IStepDetail based on type of IStepDetail.
        ///  Note that StepDetailVMs of class DelayStepDetailViewModel, ScanStepDetailViewModel,
        ///  and TreatmentStepDetailViewModel require a power calc, and therefore need the instrument acoustic efficiency.
        /// </summary>
        
        StepDetailViewModel CreateViewModelFromStep(IStepDetail detail, float acousticEfficiency)
        {
            if (detail.MethodStep is IMethod)
            {
                return new MethodStepDetailViewModel(detail);
            }
            else if (detail.MethodStep is DelayStep)
            {
                return new DelayStepDetailViewModel(detail, _powerDisplayManager, acousticEfficiency);
            }
            else if (detail.MethodStep is PromptStep)
            {
                return new PromptStepDetailViewModel(detail);
            }
            else if (detail.MethodStep is ScanStep)
            {
                return new ScanStepDetailViewModel(detail, _powerDisplayManager, acousticEfficiency);
            }
            else if (detail.MethodStep is TreatmentStep)
            {
                return new TreatmentStepDetailViewModel(detail, _powerDisplayManager, acousticEfficiency);
            }
            else if (detail.MethodStep is ProcessStep)
            {
                return new ProcessStepDetailViewModel(detail);
            }
            else if (detail.MethodStep is RepeatStep)
            {
                return new RepeatStepDetailViewModel(detail);
            }
            else
                throw new Exception("Unexpected type of step: " + detail.MethodStep.GetType().ToString());
        }

        static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Does the same setup as the SelectedHistory setter but without the wait cursor, the null
        /// check or the rethrow. It does no asynchronous work and returns an already completed task
        /// with the value true.
        /// </summary>
        private System.Threading.Tasks.Task<bool> LoadMeasurementData(IHistoryData value)
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                _selectedHistory = value;
                // Any state other than Success is reset to NotLoaded; for example
                // MeasurementsFileNotFound becomes NotLoaded.
                if (_selectedHistory.MeasurementsState != LoadMeasurementsResult.Success)
                {
                    _selectedHistory.MeasurementsState = LoadMeasurementsResult.NotLoaded;
                }
                if (_selectedHistory.HolderInfo is Plate)
                {
                    var transducerShape = InstrumentTypeHelper.InstrumentModelToType(_selectedHistory.InstrumentSummary.InstrumentModel).GetTransducerShape();

                    // A line-shaped transducer gives column selection; any other shape gives well
                    // selection. The value is kept in a field so the diagram is initialised with
                    // it.
                    _selectionMode = transducerShape == TransducerShape.Line ? PlateDiagramSelectionMode.Columns : PlateDiagramSelectionMode.Wells;

                    var plate = _selectedHistory.HolderInfo as Plate;
                    _plateDiagramViewModel.Initialize(
                        plate.EffectiveNumberOfColumns,
                        plate.EffectiveNumberOfRows,
                        UIOrientation.Portrait,
                        _selectionMode,
                        false,
                        plate.Is384,
                        plate.Is1536);

                    _plateDiagramViewModel.DisplaySequenceNumbers = false;

                    // Example: a plate with 1 effective column gets 80; a plate with 12 effective
                    // columns gets 360.
                    PlateDiagramHeight = (plate.EffectiveNumberOfColumns == 1) ? SINGLE_COLUMN_PLATE_DISPLAY_HEIGHT : MULTI_COLUMN_PLATE_DISPLAY_HEIGHT;
                }

                // These four notifications match RefreshProperties; the view re-reads the values
                // that derive from the selected history.
                RaisePropertyChanged("SelectedHistory");
                RaisePropertyChanged("InstrumentID");
                RaisePropertyChanged("MeasurementsNotLoaded");
                RaisePropertyChanged("MeasurementsWarning");

            }, _logger);
            return System.Threading.Tasks.Task.FromResult(true);
        }

        private PlateDiagramSelectionMode _selectionMode = PlateDiagramSelectionMode.Columns;

        public IHistoryData SelectedHistory
        {
            get => _selectedHistory;
            // Runs under a wait cursor, and exceptions are logged, displayed and rethrown. A null
            // value is accepted: the plate setup is skipped, but the notifications still fire, so
            // bound values fall back to their empty defaults.
            set
            {
                UIHelpers.UseWaitCursor(() =>
                {
                    ExceptionHandler.ExecuteLogAndDisplayException(() =>
                    {
                        _selectedHistory = value;
                        if (_selectedHistory != null)
                        {
                            if (_selectedHistory.MeasurementsState != LoadMeasurementsResult.Success)
                            {
                                _selectedHistory.MeasurementsState = LoadMeasurementsResult.NotLoaded;
                            }

                            // For a non-plate holder the plate diagram keeps its earlier
                            // initialisation and height.
                            if (_selectedHistory.HolderInfo is Plate)
                            {
                                var transducerShape = InstrumentTypeHelper.InstrumentModelToType(_selectedHistory.InstrumentSummary.InstrumentModel).GetTransducerShape();

                                _selectionMode = transducerShape == TransducerShape.Line ? PlateDiagramSelectionMode.Columns : PlateDiagramSelectionMode.Wells;

                                var plate = _selectedHistory.HolderInfo as Plate;
                                _plateDiagramViewModel.Initialize(
                                    plate.EffectiveNumberOfColumns,
                                    plate.EffectiveNumberOfRows,
                                    UIOrientation.Portrait,
                                    _selectionMode,
                                    false,
                                    plate.Is384,
                                    plate.Is1536);

                                _plateDiagramViewModel.DisplaySequenceNumbers = false;

                                PlateDiagramHeight = (plate.EffectiveNumberOfColumns == 1) ? SINGLE_COLUMN_PLATE_DISPLAY_HEIGHT : MULTI_COLUMN_PLATE_DISPLAY_HEIGHT;
                            }

                        }
                        RaisePropertyChanged("SelectedHistory");
                        RaisePropertyChanged("InstrumentID");
                        RaisePropertyChanged("MeasurementsNotLoaded");
                        RaisePropertyChanged("MeasurementsWarning");

                    }, _logger, rethrow: true);
                });
            }
        }

        /// <summary>
        /// Shares its backing field with DetailsButtonImage, so a change also raises
        /// DetailsButtonImage to swap the toggle icon.
        /// </summary>
        public bool IsMethodDetailsGridVisible
        {
            get => _isTreatmentDetailTableVisible;
            set
            {
                SetProperty(ref _isTreatmentDetailTableVisible, value);
                RaisePropertyChanged("DetailsButtonImage");
            }
        }

        /// <summary>
        /// With no history selected, StartTime falls back to DateTime.MinValue and EndTime to
        /// DateTime.MaxValue.
        /// </summary>
        public DateTime StartTime => _selectedHistory?.MethodRunDetails.StartTime ?? DateTime.MinValue;

        public DateTime EndTime => _selectedHistory?.MethodRunDetails.EndTime ?? DateTime.MaxValue;

        public TimeSpan TotalTreatmentTime => _selectedHistory?.TotalTreatmentTime ?? TimeSpan.Zero;

        public TimeSpan TotalRunTime => _selectedHistory?.TotalMethodRunTime ?? TimeSpan.Zero;

        public string InstrumentID
        {
            get
            {
                if (_selectedHistory == null) return string.Empty;
                // Formats the model followed by the serial in parentheses; for example, model "A"
                // and serial "7" give "A (7)".
                return _selectedHistory.InstrumentSummary.InstrumentModel + " (" + _selectedHistory.InstrumentSummary.InstrumentSerialNumber + ")";
            }
        }

        public string HolderFileName => _selectedHistory?.HolderFileName ?? string.Empty;

        /// <summary>
        /// Gives the plate's PlateOffset only when the holder is a Plate; any other holder, or no
        /// selection, gives 0.
        /// </summary>
        public float ZOffset => (_selectedHistory?.HolderInfo is Plate) ? (_selectedHistory.HolderInfo as Plate).PlateOffset : 0;
        
        /// <summary>
        /// Raises the same four notifications the SelectedHistory setter raises, without changing
        /// the selection, so the view re-reads them.
        /// </summary>
        public void RefreshProperties()
        {
            RaisePropertyChanged("SelectedHistory");
            RaisePropertyChanged("InstrumentID");
            RaisePropertyChanged("MeasurementsNotLoaded");
            RaisePropertyChanged("MeasurementsWarning");
        }

        public int DitherParamsColumn
        {
            get => _ditherParamsColumn;
            set { SetProperty(ref _ditherParamsColumn, value); }
        }

        public int DitherParamsRow
        {
            get => _ditherParamsRow;
            set { SetProperty(ref _ditherParamsRow, value); }
        }

        public int MethodTreeRowSpan
        {
            get => _methodTreeRowSpan;
            set { SetProperty(ref _methodTreeRowSpan, value); }
        }

        /// <summary>
        /// Row heights are held as strings in WPF grid-length form, with "Auto" sizing to content
        /// and "*" taking the remaining space.
        /// </summary>
        public string MiddleRowHeight
        {
            get => _middleRowHeight;
            set { SetProperty(ref _middleRowHeight, value); }
        }

        public string BottomRowHeight
        {
            get => _bottomRowHeight;
            set { SetProperty(ref _bottomRowHeight, value); }
        }

        /// <summary>
        /// Default layout: the dither parameters sit at row 1, column 1, and the method tree spans
        /// 3 rows.
        /// </summary>
        private int _ditherParamsRow = 1;
        private int _ditherParamsColumn = 1;
        private int _methodTreeRowSpan = 3;
        private string _middleRowHeight = "Auto";
        private string _bottomRowHeight = "*";

        public int PlateDiagramHeight
        {
            get => _plateDiagramHeight;
            set { SetProperty(ref _plateDiagramHeight, value); }
        }

        /// <summary>
        /// Starts at the multi-column height until a single-column plate is loaded.
        /// </summary>
        private int _plateDiagramHeight = MULTI_COLUMN_PLATE_DISPLAY_HEIGHT;


        /// <summary>
        /// Refresh the displayed power of each step detail
        /// </summary>
        public void RefreshPower()
        {
            // Only view models currently in the step table are refreshed; cached ones that are not
            // shown keep their old display.
            foreach (var detailVM in StepDetailViewModels)
            {
                detailVM.RefreshPower();
            }
        }

        /// <summary>
        /// X Dither value displayed, relates to instrument dithering mode
        /// </summary>
        public string XDither
        {
            get => _xDither;
            set { SetProperty(ref _xDither, value); }
        }

        /// <summary>
        /// Indicates whether X Dither is displayed, relates to instrument dithering mode
        /// </summary>
        bool _xAxisPresent = true;
        /// <summary>
        /// The setter is private; MethodTreeItemSelected sets it from the item's motion system.
        /// </summary>
        public bool XAxisPresent
        {
            get => _xAxisPresent;
            private set { SetProperty(ref _xAxisPresent, value); }
        }
        /// <summary>
        /// Y Dither value displayed, relates to instrument dithering mode
        /// </summary>
        public string YDither
        {
            get => _yDither;
            set { SetProperty(ref _yDither, value); }
        }
        /// <summary>
        /// Z Dither value displayed, relates to instrument dithering mode
        /// </summary>
        public string ZDither
        {
            get => _zDither;
            set { SetProperty(ref _zDither, value); }
        }
        /// <summary>
        /// Dither Speed value displayed
        /// </summary>
        public string DitherSpeed
        {
            get => _ditherSpeed;
            set { SetProperty(ref _ditherSpeed, value); }
        }
        /// <summary>
        /// Dither Pause value displayed
        /// </summary>
        public string DitherPause
        {
            get => _ditherPause;
            set { SetProperty(ref _ditherPause, value); }
        }


        /// <summary>
        /// List of MethodStepVM to show in step table
        /// </summary>
        public ObservableCollection<StepDetailViewModel> StepDetailViewModels => _stepDetailVMs;
        /// <summary>
        /// The same collection instance is kept for the life of this object and is cleared and
        /// refilled, so view bindings to it stay attached.
        /// </summary>
        private ObservableCollection<StepDetailViewModel> _stepDetailVMs = new ObservableCollection<StepDetailViewModel>();


        public PlateDiagramViewModel PlateDiagramViewModel
        {
            get => _plateDiagramViewModel;
            // Replacing the diagram view model raises no change notification, and the event
            // handlers use whatever instance is set here.
            set => _plateDiagramViewModel = value;
        }

        private PlateDiagramViewModel _plateDiagramViewModel = new PlateDiagramViewModel();


        /// <summary>
        /// Backs IsMethodDetailsGridVisible and drives DetailsButtonImage; the table starts
        /// visible.
        /// </summary>
        protected bool _isTreatmentDetailTableVisible = true;


        #region Toggle Overview Table Visibility

        /// <summary>
        /// Command that toggles table visibility
        /// </summary>
        public DelegateCommand ToggleOverviewTableVisibilityCommand { get; }
        private void Execute_ToggleOverviewTableVisible()
        {
            // Flips visibility through the property, so the icon notification is raised too.
            IsMethodDetailsGridVisible = !IsMethodDetailsGridVisible;
        }

        public System.Windows.Media.ImageSource DetailsButtonImage
        {
            get
            {
                // Shows the "less" image while the table is visible and "more" while it is hidden.
                // A new BitmapImage is created on every read.
                var uri = _isTreatmentDetailTableVisible
                    ? new Uri(@"../../Resources/Images/less.png", UriKind.Relative)
                    : new Uri(@"../../Resources/Images/more.png", UriKind.Relative);

                return new System.Windows.Media.Imaging.BitmapImage(uri);
            }
        }

        #endregion

        /// <summary>
        /// The "is var" pattern always matches, even on null, so with no history selected the
        /// status is null, differs from Success, and the result is true.
        /// </summary>
        public bool MeasurementsNotLoaded =>
            _selectedHistory?.MeasurementLoadStatus is var loadStatus && loadStatus != LoadMeasurementsResult.Success;

        /// <summary>
        /// Maps each load result to a user message; an unlisted value gives the same text as
        /// NotLoaded.
        /// </summary>
        private string MeasurementLoadWarning(LoadMeasurementsResult loadResult)
        {
            switch (loadResult)
            {
                case LoadMeasurementsResult.NotLoaded:
                    return "Measurements file not yet loaded.";
                case LoadMeasurementsResult.Success:
                    return "Measurements loaded";
                case LoadMeasurementsResult.MeasurementsFileNotFound:
                    return "Measurements file not found.";
                case LoadMeasurementsResult.MeasurementsFileEmpty:
                    return "Measurements file is empty.";
                case LoadMeasurementsResult.MeasurementsFileLockedByExcel:
                    return "Unable to load measurements: file is locked by Excel.";
                case LoadMeasurementsResult.ExceptionWhileLoading:
                    return "Unable to load measurements: exception while loading.";
                case LoadMeasurementsResult.BadFormatMeasurementsFile:
                    return "Unable to load measurements: bad format file.";
                default:
                    return "Measurements file not yet loaded.";
            }
        }
        /// <summary>
        /// Warning to display if measurements not loaded
        /// </summary>
        public string MeasurementsWarning => MeasurementLoadWarning(_selectedHistory?.MeasurementLoadStatus ?? LoadMeasurementsResult.NotLoaded);

        /// <summary>
        /// Power setting label for user
        /// </summary>
        public string PowerLevelLabel
        {
            get
            {
                // Returns an empty label when the power display option is not supported; otherwise
                // it names the mode held by the power display manager.
                if (InstrumentConfiguration.UI_PowerDisplayOptionSupported)
                    return _powerDisplayManager.CurrentPowerDisplay == PowerDisplay.MeasuredPower ? "Showing Measured Power" : "Showing Effective Power";
                else return "";
            }
        }

        /// <summary>
        ///  Handle Sample selection events coming from PlateDiagram.
        /// </summary>
        private void HandleSampleSelectionChanged(HistorySelection selection)
        {
            // Errors are logged and displayed but not rethrown, since this runs as an event
            // handler.
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // The previous highlight is cleared first, so only the samples in this event stay
                // selected.
                _plateDiagramViewModel.ClearSelection();
                

                // A selection that contains a scan is always shown as columns, whatever the
                // transducer shape. Otherwise the selected history's instrument model decides, so
                // a history must already be selected.
                if (selection.ContainsScan)
                {
                    _plateDiagramViewModel.SelectionMode = PlateDiagramSelectionMode.Columns;
                    _plateDiagramViewModel.SetColumns(selection.Samples);
                }
                else
                {
                    var transducerShape = InstrumentTypeHelper.InstrumentModelToType(_selectedHistory.InstrumentSummary.InstrumentModel).GetTransducerShape();
                    // Same rule as the plate setup: a line transducer selects columns, any other
                    // shape selects single wells.
                    if (transducerShape == TransducerShape.Line)
                    {
                        _plateDiagramViewModel.SelectionMode = PlateDiagramSelectionMode.Columns;
                        _plateDiagramViewModel.SetColumns(selection.Samples);
                    }
                    else
                    {
                        _plateDiagramViewModel.SelectionMode = PlateDiagramSelectionMode.Wells;
                        _plateDiagramViewModel.SetWells(selection.Samples);
                    }
                }
            }, _logger);
        }

    }
}
