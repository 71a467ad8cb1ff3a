using Taldarix.Common;
using Taldarix.Common.Helpers;
using Taldarix.Common.History;
using Taldarix.Common.Interfaces;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Taldarix.Common.Events;

namespace Taldarix.SonoLab.History
{
    /// <summary>
    /// Represents an instance of output data (history) for a method run in SonoLab 10.
    /// </summary>
    public class HistoryDataElement : IHistoryData
    {
        // management variables
        private const string UNKNOWN_USER_NAME = "N/A";
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private readonly IEventAggregator _eventAggregator;
        private readonly IHistoryDataService _historyDataService;

        // data file variables
        private string _summaryFileName;
        private string _measurementFileName;
        private string _treatmentFileName;

        // sonobatch file variables
        private MethodRunSummary _methodRunSummary;

        private ObservableCollection<IHistoryMethodItem> _methodItems;
        private IHistoryMethodItem _selectedMethodItem;
        private HistoryMethodTreeService _treeService;

        //  margin for text fields in grid
        private const string GRID_MARGIN = "      ";

        // metadata about the output data collected
        private HistoryDataState _dataState = HistoryDataState.Unknown;

        private LoadMeasurementsResult _measurementLoadStatus = LoadMeasurementsResult.NotLoaded;

        private readonly string _pathToHistoryData = string.Empty;

        private ObservableCollection<ITreatmentReading> _treatmentReadings = new ObservableCollection<ITreatmentReading>();

        private ObservableCollection<IMeasurementInfo> _allMeasurements = new ObservableCollection<IMeasurementInfo>();

        // variables for display of method composition details
        private ObservableCollection<IStepDetail> _stepDetails = new ObservableCollection<IStepDetail>();

        private Common.History.HistorySelection _selectedItem;
        private List<HolderPosition> _samplePositions = new List<HolderPosition>();

        public HistoryDataElement(string pathToHistoryData, IHistoryDataService dataService, IEventAggregator eventAggregator)
        {
            _pathToHistoryData = pathToHistoryData;
            _historyDataService = dataService;
            _eventAggregator = eventAggregator;

            LoadSummaryData();
        }

        private bool LoadSummaryData()
        {
            var result = true;
            try
            {
                result = _historyDataService?.LoadSummaryData(_pathToHistoryData, ref _methodRunSummary, ref _summaryFileName) == true;
                if (result)
                {
                    _treeService = new HistoryMethodTreeService(_pathToHistoryData, _methodRunSummary, this);
                    DataState = HistoryDataState.SummaryLoaded;
                }
                else
                {
                    DataState = HistoryDataState.Invalid;
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Exception while trying to load summary data for {_pathToHistoryData}.{Environment.NewLine}{e}", e);
                result = false;
                DataState = HistoryDataState.Invalid;
            }

            return result;
        }

        public bool LoadAllMeasurements()
        {
            _measurementLoadStatus = _historyDataService?.LoadMeasurementData(_pathToHistoryData, _allMeasurements, ref _measurementFileName) ?? LoadMeasurementsResult.ExceptionWhileLoading;

            switch (_measurementLoadStatus)
            {
                case LoadMeasurementsResult.NotLoaded:
                    break;
                case LoadMeasurementsResult.MeasurementsFileNotFound:
                case LoadMeasurementsResult.MeasurementsFileEmpty:
                case LoadMeasurementsResult.MeasurementsFileLockedByExcel:
                case LoadMeasurementsResult.BadFormatMeasurementsFile:
                case LoadMeasurementsResult.ExceptionWhileLoading:
                    DataState = HistoryDataState.MeasurementsInvalid;
                    break;
                case LoadMeasurementsResult.Success:
                    DataState = HistoryDataState.MeasurementsLoaded;
                    break;
            }

            return (_measurementLoadStatus == LoadMeasurementsResult.Success);
        }

        private bool LoadTreatmentReadings()
        {
            var result = _historyDataService?.LoadTreatmentData(_pathToHistoryData, _treatmentReadings, ref _treatmentFileName) == true;
            DataState = (result ? HistoryDataState.FullyLoaded : HistoryDataState.MeasurementsInvalid);

            return result;
        }

        public int CompareTo(object obj)
        {
            HistoryDataElement data = (HistoryDataElement)obj;

            if (data == null)
                return -1;

            if (MethodRunDetails == null)
            {
                return data.MethodRunDetails == null ? 0 : 1;
            }
            if (data.MethodRunDetails == null)
                return -1;

            if (MethodRunDetails.StartTime < data.MethodRunDetails.StartTime)
                return 1;
            if (MethodRunDetails.StartTime > data.MethodRunDetails.StartTime)
                return -1;

            return 0;
        }

        /// <inheritdoc />
        public float AcousticEfficiency => InstrumentSummary.AcousticEfficiency;

        /// <inheritdoc />
        public float TemperatureSetpoint => _methodRunSummary.Method.TempSetpoint;

        /// <inheritdoc />
        public IInstrumentSummary InstrumentSummary => _methodRunSummary?.InstrumentSummary;

        /// <inheritdoc />
        public IMethodRunDetails MethodRunDetails => _methodRunSummary?.MethodRunDetails;

        /// <inheritdoc />
        public string SoftwareVersion => _methodRunSummary.SoftwareSummary.Version;


        /// <summary>
        /// just the name of the method with a margin (so the data displays nicely in grid)
        /// </summary>
        public string MethodDisplayText => MethodInfo.Name + GRID_MARGIN;

        /// <summary>
        /// the user first name, last name, and/or username
        /// with a margin, so the data displays nicely in a grid
        /// </summary>
        public string UserDisplayText
        {
            get
            {
                if (string.IsNullOrEmpty(_methodRunSummary.MethodRunDetails.UserName))
                    return string.Empty;

                var firstName = _methodRunSummary.MethodRunDetails.UserFirstName ?? string.Empty;
                var lastName = _methodRunSummary.MethodRunDetails.UserLastName ?? string.Empty;

                if (firstName.CompareTo(UNKNOWN_USER_NAME) == 0 && lastName.CompareTo(UNKNOWN_USER_NAME) == 0)
                {
                    return "(" + _methodRunSummary.MethodRunDetails.UserName + ")" + GRID_MARGIN;
                }

                string spacer = string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName) ? "" : " ";
                return firstName + spacer + lastName + spacer + "(" + _methodRunSummary.MethodRunDetails.UserName + ")" + GRID_MARGIN;
            }
        }

        /// <inheritdoc />
        public IHolder HolderInfo => _methodRunSummary?.Holder;

        /// <inheritdoc />
        public IMethod MethodInfo => _methodRunSummary?.Method;

        /// <inheritdoc />
        public int NumTreatmentReadings => _treatmentReadings.Count;

        /// <inheritdoc />
        public IReadOnlyList<ITreatmentReading> TreatmentReadings
        {
            get
            {
                if (_treatmentReadings.Count == 0)
                {
                    LoadTreatmentReadings();
                }

                return _treatmentReadings;
            }
        }

        /// <inheritdoc />
        public HistoryDataState DataState { get => _dataState; set => _dataState = value; }

        /// <summary>
        /// returns the total amount of time the method was run, as recorded in the summary file.
        /// <para>will return TimeSpan.Zero if not available</para>
        /// </summary>
        public TimeSpan TotalMethodRunTime
        {
            get
            {
                if (_methodRunSummary == null)
                    return TimeSpan.Zero;

                var startTime = _methodRunSummary.MethodRunDetails.StartTime;
                var endTime = _methodRunSummary.MethodRunDetails.EndTime;
                return endTime - startTime;
            }
        }

        /// <summary>
        /// returns the amount of time the transducer was on, as recorded in the summary file.
        /// </summary>
        public TimeSpan TotalTreatmentTime
        {
            get
            {
                return _methodRunSummary.MethodRunDetails.TotalTreatmentTime;
            }
        }

        /// <summary>
        /// returns the filename of the HolderPath stored in the sonobatch.
        /// <para>does not contain a leading path - just the file name (and perhaps extension)</para>
        /// <para>if no sonobatch file or no HolderPath is present, will return "?"</para>
        /// </summary>
        public string HolderFileName
        {
            get
            {
                if (_methodRunSummary == null)
                    return "?";
                if (_methodRunSummary.Holder == null)
                    return "?";
                try
                {
                    return new FileInfo(_methodRunSummary.Holder.Name).Name;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }


        /// <summary>
        /// returns the currently selected IHistoryMethodItem in the method tree.
        /// Setting this will update StepDetails associated with the item, as well as all visualizations
        /// </summary>
        public IHistoryMethodItem SelectedMethodItem
        {
            get
            {
                return _selectedMethodItem;
            }
            set
            {
                _selectedMethodItem = value;

                var stepDetails = _treeService.BuildStepDetailsForSelection(_selectedMethodItem);

                _stepDetails.Clear();

                foreach (var detail in stepDetails)
                {
                    _stepDetails.Add(detail);
                }

                var hasScanSteps = false;

                if (_selectedMethodItem.MethodStep is IMethod) //Top Of Tree
                {
                    hasScanSteps = ((IMethod)_selectedMethodItem.MethodStep).HasScanSteps();
                }
                else
                {
                    var currentStep = (IStep)_selectedMethodItem.MethodStep;
                    hasScanSteps = currentStep.VisitSteps(step => step is ScanStep);
                }

                SelectedItem = new HistorySelection(hasScanSteps, _selectedMethodItem.SamplePositions);
            }
        }

        /// <summary>
        /// Return a string description of the input step
        /// </summary>
        /// <param name="step"> the step </param>
        /// <returns> the step description </returns>
        private string StepDescription(Step step)
        {
            if (step is ProcessStep)
            {
                var processStep = (ProcessStep)step;
                return string.Format("Process ({0} positions)", processStep.SampleLocations.Count);
            }

            if (step is RepeatStep)
            {
                var repeatStep = (RepeatStep)step;
                return string.Format("Repeat (x{0})", repeatStep.Iterations);
            }

            if (step is ScanStep)
            {
                var scanStep = (ScanStep)step;
                return string.Format("Scan ({0} columns)", scanStep.SampleColumns.Count);
            }

            if (step is TreatmentStep)
            {
                var treatmentStep = (TreatmentStep)step;
                return string.Format("Treatment ({0:F1} s)", treatmentStep.Duration);
            }

            if (step is DelayStep)
            {
                var delayStep = (DelayStep)step;
                return string.Format("Delay ({0:F1} ms)", delayStep.Duration);
            }

            if (step is PromptStep)
            {
                return "Prompt";
            }

            return step.GetType().ToString();
        }

        /// <summary>
        /// returns the step details of the selected method item.
        /// <para>will return an empty list if StepDetails are unavailable</para>
        /// </summary>
        public ObservableCollection<IStepDetail> StepDetails
        {
            get
            {
                return _stepDetails;
            }
        }

        /// <summary>
        /// the history data formatted for use with a tree view: this returns a tree constructed from the structure of the sonobatch.
        /// <para>each history item in the tree is mated with its corresponding piece of the sonobatch file.</para>
        /// </summary>
        public ObservableCollection<IHistoryMethodItem> MethodTreeItems
        {
            get
            {
                if (_methodItems == null)
                {
                    var historyMethodTreeService = new HistoryMethodTreeService(_pathToHistoryData, _methodRunSummary, this);
                    _methodItems = historyMethodTreeService.BuildMethodTree();
                    historyMethodTreeService.CalculateMethodTreeSamplePositions(_methodItems[0], _methodRunSummary.MethodRunDetails, null);
                    historyMethodTreeService.IndexMethodTree();
                    _methodItems[0].IsSelected = true;
                }

                return _methodItems;
            }
        }

        /// <summary>
        /// returns the name of the summary file
        /// </summary>
        public string SummaryFileName => _summaryFileName;

        public Common.History.HistorySelection SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                _samplePositions = _selectedItem.Samples;
                _eventAggregator.GetEvent<HistorySelectionChanged>().Publish(value);
            }
        }

        public List<HolderPosition> SampleLocations
        {
            get => _samplePositions;
            protected set
            {
                _samplePositions = value;
            }
        }

        /// <summary>
        /// gets the total number of measurements for a given history data item.
        /// <para>this includes all XRS and AFA measurements</para>
        /// </summary>
        public int NumMeasurements => _allMeasurements.Count;

        /// <inheritdoc />
        public ObservableCollection<IMeasurementInfo> AllMeasurements
        {
            get
            {
                if (_allMeasurements.Count == 0 && _measurementLoadStatus == LoadMeasurementsResult.NotLoaded)
                    LoadAllMeasurements();

                return _allMeasurements;
            }
        }

        /// <summary>
        /// the status of measurements loaded (or not loaded) for this instance: see <see cref="LoadMeasurementsResult"/>
        /// </summary>
        public LoadMeasurementsResult MeasurementsState { get => _measurementLoadStatus; set { _measurementLoadStatus = value; } }

        /// <summary> The location of the folder of history data on disk. </summary>
        public string PathToHistoryData => _pathToHistoryData;

        /// <summary> the water level from the measurements before sonication began </summary>
        public float StartWaterLevel
        {
            get
            {
                if (AllMeasurements.Count == 0)
                    return 0;

                var firstMeasurement = AllMeasurements.First();

                return firstMeasurement?.WaterLevel ?? 0;
            }
        }

        /// <summary> the water level from the measurements at the end of sonication </summary>
        public float EndWaterLevel
        {
            get
            {
                if (AllMeasurements.Count == 0)
                    return 0;

                var endMeasurement = AllMeasurements.Last();

                return endMeasurement?.WaterLevel ?? 0;
            }
        }

        public Visibility PlateDetailsVisibility => _methodRunSummary.Method.Instrument.UsesPlates() ? Visibility.Visible : Visibility.Collapsed;

        public Visibility SamplePositionsVisibility => _methodRunSummary.Method.Instrument.UsesPlates() ? Visibility.Visible : Visibility.Collapsed;

        public Visibility WaterLevelDetailsVisibility => _methodRunSummary.Method.Instrument.IsWaterLevelBinary() ? Visibility.Hidden : Visibility.Visible;

        public Visibility DitherDetailsVisibility => InstrumentTypeHelper.InstrumentModelToMotionSystem(_methodRunSummary.InstrumentSummary.InstrumentModel) == MotionSystem.XYZTheta ? Visibility.Collapsed : Visibility.Visible;

        // the final status of the method run (Complete, Aborted, Exception): may be EMPTY when a method has ended unexpectedly
        public string FinalStatus
        {
            get
            {
                if (MethodRunDetails == null)
                    return string.Empty;
                return string.IsNullOrEmpty(MethodRunDetails.EndState) ? "(method incomplete)" : MethodRunDetails.EndState;
            }
        }

        /// <summary>
        /// returns the status of loading the measurements
        /// </summary>
        public LoadMeasurementsResult MeasurementLoadStatus => _measurementLoadStatus;
    }
}
