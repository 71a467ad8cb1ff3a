/*
 * Runs the plate editor. It keeps one plate adapter per instrument type, switches to the matching
 * one when the selected instrument changes, and uses it to list, load, create and save plate
 * definitions held in PlateVM. Control arrives through event-aggregator subscriptions and three
 * commands. An instrument change refreshes PlateSizes, picks the adapter and reinitialises, but
 * Initialize works only once IsVisible is set. Every path that replaces the current plate first
 * calls DiscardUnsavedChanges. SelectedPlateSize keeps PlateVM's size fields and their visibility
 * in step with the chosen size.
 */
namespace MethodEditorGUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using Taldarix.Common;
    using Taldarix.Common.Events;
    using Taldarix.Common.Exceptions;
    using Taldarix.Common.FileSystem;
    using Taldarix.Common.Interfaces;

    using InstrumentAdapters;
    using Prism.Commands;
    using Prism.Events;

    public class PlateEditorUserControlViewModel : ViewModelBase, IChangesMade
    {
        #region Fields

        /// <summary>
        /// Adapter for the current instrument type; it is null after a change to an instrument that
        /// does not use plates.
        /// </summary>
        private IPlateAdapter _plateAdapter;

        private Dictionary<InstrumentType, IPlateAdapter> _plateAdapterDictionary;

        private InstrumentType _currentInstrumentType;

        /// <summary>
        /// Name just saved, waiting for the file-change notice that refreshes PlateList.
        /// HandleFilesChanged selects it and then clears it.
        /// </summary>
        private string _newPlateName;

        private PlateViewModel plateVM;

        /// <summary>
        /// Set by the first full Initialize and cleared on each instrument change, so the plate
        /// list reloads for the new adapter.
        /// </summary>
        private bool _initialized = false;

        private string _selectedPlate;

        private bool _isVisible;

        private Taldarix.Common.PlateSize _selectedPlateSize;

        /// <summary>
        /// Plate requested through SelectedMethodPlateChanged; LoadInitialPlate uses it once.
        /// </summary>
        private string _methodPlateName;

        private List<string> _plateList = new List<string>();

        private ObservableCollection<Taldarix.Common.PlateSize> _plateSizes = new ObservableCollection<Taldarix.Common.PlateSize>();

        private const string DefaultForDateTimeType = "1/1/0001 12:00:00 AM";

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        #endregion Fields

        #region Construction

        public PlateEditorUserControlViewModel(PlateViewModel plateVM, IMethodAndPlateInfoCache methodAndPlateInfoCache, IHolderRepository holderRepository)
        {
            this.PlateVM = plateVM;

            this.SavePlateCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(this.SavePlate, this.CanSavePlate, _logger, false);
            this.NewPlateCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(this.NewPlate, _logger);
            this.CancelCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(this.Cancel, this.CanCancel, _logger, false);

            _eventAggregator.GetEvent<Events.PlateChanged>().Subscribe(this.HandlePlateChanged);
            _eventAggregator.GetEvent<Events.SelectedInstrumentTypeChanging>().Subscribe(this.HandleInstrumentTypeChanging);
            _eventAggregator.GetEvent<Events.SelectedInstrumentTypeChanged>().Subscribe(this.HandleInstrumentTypeChanged);

            this._plateAdapterDictionary = new Dictionary<InstrumentType, IPlateAdapter>();

            // The two R230 types get separate adapter instances, while the four LE220P types below
            // share one. Switching among those four keeps the same adapter, so EnsurePlateAdapter
            // leaves it in place.
            this._plateAdapterDictionary.Add(InstrumentType.R230, new R230PlateAdapter(_eventAggregator, this.PlateVM, methodAndPlateInfoCache, holderRepository));
            this._plateAdapterDictionary.Add(InstrumentType.R230X, new R230PlateAdapter(_eventAggregator, this.PlateVM, methodAndPlateInfoCache, holderRepository));

            // Plate adapters for the LE220P instrument versions
            var le220PPlateAdapter = new LE220PPlateAdapter(_eventAggregator, this.PlateVM, methodAndPlateInfoCache, holderRepository);
            this._plateAdapterDictionary.Add(InstrumentType.LE220P, le220PPlateAdapter);
            this._plateAdapterDictionary.Add(InstrumentType.LE220PR, le220PPlateAdapter);
            this._plateAdapterDictionary.Add(InstrumentType.LE220PRSC, le220PPlateAdapter);
            this._plateAdapterDictionary.Add(InstrumentType.LE220PRSCO, le220PPlateAdapter);

            // An instrument type that uses plates but has no entry here makes the dictionary
            // lookup in EnsurePlateAdapter throw KeyNotFoundException.
            this._plateAdapterDictionary.Add(InstrumentType.ML230, new ML230PlateAdapter(_eventAggregator, this.PlateVM, methodAndPlateInfoCache, holderRepository));

            _eventAggregator.GetEvent<MethodOrPlateDefFilesChanged>().Subscribe(this.HandleFilesChanged);
            _eventAggregator.GetEvent<Events.SelectedMethodPlateChanged>().Subscribe(this.HandleSelectedMethodPlateChanged);
        }

        #endregion Construction

        #region Properties

        public DelegateCommand SavePlateCommand { get; private set; }

        public DelegateCommand NewPlateCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public PlateViewModel PlateVM
        {
            get { return this.plateVM; }
            set { this.SetProperty(ref this.plateVM, value); }
        }

        public List<string> PlateList
        {
            get
            {
                return this._plateList;
            }

            set
            {
                this.SetProperty(ref this._plateList, value);
            }
        }

        public string SelectedPlate
        {
            get => this._selectedPlate;
            set
            {
                // Re-selecting the current plate returns before the prompt, so Cancel clears the
                // selection first to force a reload.
                if (value == this.SelectedPlate) return;

                // Declining the prompt keeps the old selection and the edits.
                if (!this.DiscardUnsavedChanges()) return;

                // A null or empty name only clears the selection; no plate is loaded.
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        this.LoadPlate(value);
                    }
                    catch
                    {
                        StaticDialogBoxManager.ShowMessage("The specified plate [" + value + "] is invalid.\nPlease select another plate definition.", "Invalid Plate Definition", MessageBoxButton.OK, MessageBoxImage.Warning);
                        // LoadPlate failed before the field was updated, so the old selection is
                        // kept. Raising the change makes a bound control read it back.
                        this.RaisePropertyChanged(nameof(this.SelectedPlate));
                        return;
                    }
                }

                this.SetProperty(ref this._selectedPlate, value);
            }
        }

        public bool ChangesMade
        {
            // Unsaved state lives in PlateVM; this property only forwards it for IChangesMade.
            get => this.PlateVM.ChangesMade;
            set => this.PlateVM.ChangesMade = value;
        }

        public bool IsVisible
        {
            get => this._isVisible;
            set
            {
                // Each assignment marks the view visible and runs Initialize, so the first one
                // loads the plate list and the initial plate.
                this._isVisible = true;
                this.Initialize();
            }
        }

        public bool UsesPlates => this._currentInstrumentType.UsesPlates();

        public ObservableCollection<Taldarix.Common.PlateSize> PlateSizes
        {
            get => this._plateSizes;
            set => SetProperty(ref this._plateSizes, value);
        }

        public Taldarix.Common.PlateSize SelectedPlateSize
        {
            get => this._selectedPlateSize;
            set
            {
                // Fields are touched only when the selection really changes, and a null size stops
                // right after being stored.
                if (SetProperty(ref _selectedPlateSize, value))
                {
                    if (this.SelectedPlateSize == null) return;

                    // A standard size fixes columns and rows, and each pitch it defines. A pitch
                    // the size leaves null keeps its current PlateVM value.
                    if (!this.SelectedPlateSize.IsCustom)
                    {
                        this.PlateVM.NumberOfColumns = this.SelectedPlateSize.NumberOfColumns.ToString();
                        this.PlateVM.NumberOfRows = this.SelectedPlateSize.NumberOfRows.ToString();

                        if (this.SelectedPlateSize.ColumnPitch.HasValue)
                        {
                            this.PlateVM.ColumnPitch = this.SelectedPlateSize.ColumnPitch.Value.ToString();
                        }

                        if (this.SelectedPlateSize.RowPitch.HasValue)
                        {
                            this.PlateVM.RowPitch = this.SelectedPlateSize.RowPitch.Value.ToString();
                        }
                    }

                    // Columns and rows are editable only for Custom, and columns only on
                    // instruments with several columns. A pitch stays editable when the size is
                    // Custom or leaves that pitch undefined. For example, a standard size with no
                    // RowPitch keeps the row pitch field shown.
                    this.PlateVM.IsNumberOfColumnsVisible = InstrumentConfiguration.HasMultipleColumns && SelectedPlateSize.IsCustom;
                    this.PlateVM.IsNumberOfRowsVisible = SelectedPlateSize.IsCustom;
                    this.PlateVM.IsColumnPitchVisible = InstrumentConfiguration.HasMultipleColumns && (SelectedPlateSize.IsCustom || !SelectedPlateSize.ColumnPitch.HasValue);
                    this.PlateVM.IsRowPitchVisible = SelectedPlateSize.IsCustom || !SelectedPlateSize.RowPitch.HasValue;
                }
            }
        }

        #endregion Properties

        #region Public Methods

        public override void FormatParameter(string tag)
        {
            this.PlateVM.FormatParameter(tag);
        }

        #endregion Public Methods

        #region Private Methods

        private void LoadPlate(string plateName)
        {
            this.EnsurePlateAdapter();

            if (!string.IsNullOrEmpty(plateName))
            {
                // A name the adapter doesn't know loads nothing and leaves PlateVM as it was.
                if (this._plateAdapter.Exists(plateName))
                {
                    this._plateAdapter.LoadPlate(plateName);
                    // Runs after the adapter load because the size match reads the loaded columns,
                    // rows and pitches from PlateVM.
                    this.SetSelectedPlateSize();
                    this.PlateVM.FormatParameters();

                    // When the loaded name differs from the requested one, ignoring case, PlateVM
                    // takes the requested name and NeedsToBeUpdated. That flag then becomes
                    // ChangesMade, so Save is enabled.
                    if (!plateName.Equals(this.PlateVM.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        this.PlateVM.Name = plateName;
                        this.PlateVM.NeedsToBeUpdated = true;
                    }

                    this.PlateVM.ChangesMade = this.PlateVM.NeedsToBeUpdated;
                }
            }
        }

        private void SetPlateSizes()
        {
            this.PlateSizes.Clear();
            this.PlateSizes.AddRange(InstrumentConfiguration.Instrument_SupportedPlateSizes);

            if (InstrumentConfiguration.Instrument_AllowCustomPlateSizes)
            {
                // Custom is appended last, and only when the instrument allows custom sizes.
                this.PlateSizes.Add(new Taldarix.Common.PlateSize { DisplayText = "Custom", IsCustom = true });
            }
        }

        private void SetSelectedPlateSize()
        {
            var plateSize = this.PlateSizes.FirstOrDefault(this.DoesPlateSizeMatchPlateViewModel);

            if (plateSize == null)
            {
                // With no matching standard size, Custom is chosen. First throws
                // InvalidOperationException when the list has no Custom entry.
                plateSize = this.PlateSizes.First(ps => ps.IsCustom);
            }

            this.SelectedPlateSize = plateSize;
        }

        private bool DoesPlateSizeMatchPlateViewModel(Taldarix.Common.PlateSize plateSize)
        {
            // Columns and rows must be equal. A pitch the size leaves null matches any value; a
            // pitch it sets must be equal as a float. For example, a 12 by 8 size without pitches
            // matches any 12 by 8 plate.
            return plateSize.NumberOfColumns == this.PlateVM.NumberOfColumns.ToInt32(0) &&
                   plateSize.NumberOfRows == this.PlateVM.NumberOfRows.ToInt32(0) &&
                   (!plateSize.ColumnPitch.HasValue || plateSize.ColumnPitch == this.plateVM.ColumnPitch.ToSingle(0f)) &&
                   (!plateSize.RowPitch.HasValue || plateSize.RowPitch == this.plateVM.RowPitch.ToSingle(0f));
        }

        private void HandleSelectedMethodPlateChanged(string plateName)
        {
            // An empty name is ignored, so an earlier remembered name stays.
            if (!string.IsNullOrEmpty(plateName))
            {
                this._methodPlateName = plateName;
            }
        }

        private void HandleFilesChanged(List<FileChangeEventArg> fileChangeEvents)
        {
            // Only changes to plate definition files refresh the list; other files are ignored.
            if (this._plateAdapter != null && fileChangeEvents.Any(fileChange => Standards.Instance.IsPlateDefinitionFilename(fileChange.FilePath)))
            {
                this.PlateList = this._plateAdapter.GetPlateList();

                // The just-saved name is selected after the list refresh, so the new file is
                // already listed.
                if (this._newPlateName != null)
                {
                    this.SelectedPlate = this._newPlateName;
                    this._newPlateName = null;
                }

                this._eventAggregator.GetEvent<Events.RefreshPlateList>().Publish();
            }
        }

        private void HandleInstrumentTypeChanging(SelectedInstrumentTypeChangedArg arg)
        {
            // Before initialisation, or when another handler already cancelled, there is nothing
            // to guard.
            if (this._initialized && !arg.Cancel)
            {
                if (!this.DiscardUnsavedChanges())
                {
                    // Declining the prompt cancels the instrument change.
                    arg.Cancel = true;
                }
            }
        }

        private void HandleInstrumentTypeChanged(InstrumentType instrumentType)
        {
            Action action = () =>
            {
                this._currentInstrumentType = instrumentType;
                this.RaisePropertyChanged(nameof(this.UsesPlates));

                if (!instrumentType.UsesPlates())
                {
                    this._plateAdapter = null;
                }
                else
                {
                    // Sizes come first so SetSelectedPlateSize has the new instrument's list.
                    // Clearing _initialized makes Initialize reload the plate list through the new
                    // adapter.
                    this.SetPlateSizes();
                    this.EnsurePlateAdapter();
                    this._initialized = false;
                    this.Initialize();
                }
            };

            ExceptionHandler.ExecuteLogAndDisplayException(action, _logger);
        }

        private void EnsurePlateAdapter()
        {
            var plateAdapter = this._plateAdapterDictionary[this._currentInstrumentType];

            if (this._plateAdapter != plateAdapter)
            {
                this._plateAdapter = plateAdapter;
            }
        }

        private void Initialize()
        {
            if (!this.IsVisible)
            {
                return;
            }

            if (!this._initialized)
            {
                // _initialized is set before the UsesPlates check, so an instrument without plates
                // counts as initialised and stops here.
                this._initialized = true;

                if (!this._currentInstrumentType.UsesPlates())
                {
                    return;
                }

                this.InitializePlateAdapter();
                this.PlateList = this._plateAdapter.GetPlateList();
                this.PlateVM.ChangesMade = false;
            }

            // Runs on every visible Initialize, but LoadInitialPlate does nothing while there are
            // unsaved changes.
            this.LoadInitialPlate();

            this.SavePlateCommand.RaiseCanExecuteChanged();
            this.CancelCommand.RaiseCanExecuteChanged();
        }

        private void HandlePlateChanged(bool changesMade)
        {
            // The changesMade argument isn't used; the commands re-read PlateVM.ChangesMade
            // through CanSavePlate and CanCancel.
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                this.SavePlateCommand.RaiseCanExecuteChanged();
                this.CancelCommand.RaiseCanExecuteChanged();
            }, _logger);
        }

        private void Cancel()
        {
            if (!this.DiscardUnsavedChanges())
            {
                return;
            }

            // ChangesMade is cleared after the prompt so the SelectedPlate setter doesn't ask
            // again. Going through null makes reselecting the same name reload it through the
            // adapter rather than hit the same-value early return.
            var plateName = this.SelectedPlate;
            this.PlateVM.ChangesMade = false;
            this.SelectedPlate = null;
            this.PlateVM.ChangesMade = false;

            // With no plate selected, the edits belonged to a new plate, so Cancel starts a fresh
            // one.
            if (plateName == null)
            {
                this.NewPlate();
            }
            else
            {
                this.SelectedPlate = plateName;
            }
        }

        private void NewPlate()
        {
            if (!this.DiscardUnsavedChanges()) return;

            // Cleared after the prompt so clearing SelectedPlate below doesn't prompt a second
            // time.
            this.ChangesMade = false;
            this.SelectedPlate = null;
            this.InitializePlateAdapter();
            this.PlateVM.SetDefaults();

            this._plateAdapter.SetDefaults();

            this.SetSelectedPlateSize();
            this.PlateVM.FormatParameters();

            // Cleared again at the end so the fresh plate starts with nothing to save, which keeps
            // Save and Cancel disabled.
            this.PlateVM.ChangesMade = false;
            this.ChangesMade = false;
        }

        private void InitializePlateAdapter()
        {
            // PlateVM is reset before the adapter initialises.
            this.PlateVM.SetPropertiesToDefault();
            this._plateAdapter.Initialize();
        }

        private bool DiscardUnsavedChanges()
        {
            // Returns true, meaning go ahead, when the instrument doesn't use plates, when nothing
            // is unsaved, or when the answer is anything but No.
            return !this._currentInstrumentType.UsesPlates() ||
                !this.PlateVM.ChangesMade ||
                StaticDialogBoxManager.ShowMessage("Plate has unsaved changes, are you sure you want to discard them?", "Plate has changed", MessageBoxButton.YesNo) != MessageBoxResult.No;
        }

        public void LoadInitialPlate()
        {
            // Unsaved edits are never replaced here.
            if (this.ChangesMade) return;

            if (this.PlateList.Count() == 0)
            {
                // There are no plates in the folder so just do a New Plate
                this.NewPlate();
            }
            else
            {
                // First check for a command line argument of a plate
                if (!string.IsNullOrEmpty(CommandLineArgs.FirstArg))
                {
                    // The first command-line argument is taken as a plate file name. Its extension
                    // is dropped, and it is selected only if listed, ignoring case.
                    string item = SystemHelpers.GetFileNameWithoutExtension(CommandLineArgs.FirstArg.Trim(), Standards.Instance.PlateExtension);

                    if (this.PlateList.Contains(item, StringComparer.OrdinalIgnoreCase))
                    {
                        this.SelectedPlate = item;
                    }
                }

                // A plate requested by the method wins over the command-line plate. It is consumed
                // so it applies only once.
                if (!string.IsNullOrEmpty(this._methodPlateName))
                {
                    this.SelectedPlate = this._methodPlateName;
                    this._methodPlateName = null;
                }
                else if (this.SelectedPlate == null)
                {
                    // Start with the first plate definition file in the list
                    foreach (var plateName in this.PlateList)
                    {
                        // A plate that fails to load leaves SelectedPlate null, so the loop moves
                        // on to the next name. If every load fails, nothing is selected.
                        this.SelectedPlate = plateName;

                        if (this.SelectedPlate != null)
                        {
                            break;
                        }
                    }
                }
            }
        }

        private void SavePlate()
        {
            // Validation runs before the Save As dialog, so an invalid plate never reaches it.
            if (!this.ValidatePlate())
            {
                return;
            }

            var viewModel = new SaveAsViewModel(this._plateAdapter)
            {
                Title = "Save Plate As",
                Name = this.PlateVM.Name
            };

            if (StaticDialogBoxManager.ShowDialog(viewModel).GetValueOrDefault())
            {
                var versionChanged = false;
                this._newPlateName = FileSystemHelpers.SanitizeFileName(viewModel.Name);
                float version = 1;

                // Overwriting an existing name bumps the version, so Version 2 is saved as 3. If
                // Version doesn't parse, TryParse leaves version at 0. A new name saves as version
                // 1 with versionChanged set.
                if (this._plateAdapter.Exists(this._newPlateName))
                {
                    if (float.TryParse(this.PlateVM.Version, out version))
                    {
                        version++;
                    }
                }
                else
                {
                    versionChanged = true;
                }

                this.PlateVM.Version = version.ToString();
                this._plateAdapter.SavePlate(this._newPlateName, versionChanged);
                // ChangesMade is cleared before SelectedPlate is cleared, so no prompt appears.
                // HandleFilesChanged selects the saved plate later via _newPlateName.
                this.PlateVM.ChangesMade = false;
                this.SelectedPlate = null;

                // This is to make the 225 software work like the 238 software to save the new definition to the list so you can use it for immediate processing with the method
                if (this._currentInstrumentType == InstrumentType.LE220PforSL8x)
                {
                    // This selects the plate at once rather than waiting for the file-change
                    // notice. _newPlateName stays set, so that later notice re-selects the same
                    // name, which the setter ignores.
                    this.PlateList = this._plateAdapter.GetPlateList();
                    this.SelectedPlate = this._newPlateName;
                }
            }
        }

        private bool ValidatePlate()
        {
            return this._plateAdapter.Validate();
        }

        private bool CanSavePlate()
        {
            // Save needs unsaved changes and no validation errors in PlateVM.
            return this.PlateVM.ChangesMade && !this.PlateVM.HasErrors;
        }

        private bool CanCancel()
        {
            return this.PlateVM.ChangesMade;
        }

        #endregion Private Methods
    }
}
