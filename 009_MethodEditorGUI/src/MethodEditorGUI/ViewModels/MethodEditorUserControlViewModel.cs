/*
 * Backs the method editor screen. It turns a stored Method into a tree of step view models under a
 * root pseudo-step, lets the user edit that tree, the plate and the sample positions, and turns
 * the tree back into a Method through ConvertToMethod to estimate run time, to validate and to
 * save. The plate diagram and the selected step are kept in step: a programmatic redraw raises a
 * suppression flag, while a user edit on the diagram writes positions back into the selected step.
 * ChangesMade is the dirty flag that gates Save and Cancel and triggers the discard prompts. Many
 * setters also raise it, so load and reset paths set it back to false at the end.
 */
using Unity;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Helpers;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab;
using Taldarix.SonoLab.MethodManager;
using Taldarix.SonoLab.PlateDiagram;
using Taldarix.SonoLab.UI;
using MethodEditorGUI.Views;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace MethodEditorGUI.ViewModels
{
	/// <summary>
	/// Editor view model for one method at a time. ChangesMade is the IChangesMade flag that the
	/// surrounding screens read. The loaded method, its plate and the step tree are all held here
	/// and replaced as a whole when another method is chosen.
	/// </summary>
	public class MethodEditorUserControlViewModel : ViewModelBase, IChangesMade, IPromptMessage
	{
		public int NumberOfColumns { get; private set; }
		public int NumberOfRows { get; private set; }

		/// <summary>
		/// Shown after "Run time: " when the calculator returns a negative value or throws the
		/// ignored exception type.
		/// </summary>
		private const string TREATMENT_TIME_ERROR = "ERROR";

		private IMethodRepository _methodRepository;
		private IHolderRepository _holderRepository;
		private ILastMethodViewedRepository _lastMethodViewedRepository;
		private IPermissionsManager _permissionsManager;
		private IMethodAndPlateInfoCache _methodAndPlateInfoCache;
		private IMethodTemplateRepository _methodTemplateRepository;
		private IInstrumentStatus _instrumentStatus;
		private IUnityContainer _container;

		/// <summary>
		/// Shared lock object, taken while new step view models are added to a parent's collection.
		/// </summary>
		internal object StepVMLockObject { get; private set; } = new object();

		/// <summary>
		/// True only inside Load. It makes UpdateTreatmentTime a no-op, so the many property sets
		/// during a load do not each rebuild the method; Load computes the time once in its finally
		/// block.
		/// </summary>
		private bool _loading = false;
		/// <summary>
		/// Raised by RefreshSamplesDisplay while it redraws the diagram from the model, so
		/// HandlePlateDiagramChanged ignores the resulting Changed events and does not mark the
		/// method dirty or write positions back into the step.
		/// </summary>
		private bool _suppressUpdateFromPlateDiagram = false;
		private bool _changesMade = false;
		private bool _isEmbedded = false;
		private Method _loadedMethod;

		/// <summary>
		/// Created in the constructor with this view model and installed as the global
		/// MethodPropertyProvider only when SetMethodPropertyProvider is called.
		/// </summary>
		private EditedMethodPropertyProvider _editedMethodPropertyProvider;
		/// <summary>
		/// Creation date and author of the method as it was loaded. Save copies them onto an
		/// existing method so that overwriting keeps the original values.
		/// </summary>
		private DateTime _createdOnAtLoad;
		private string _createdByAtLoad;

		private PlateDiagramViewModel _plateDiagramViewModel;
		public PlateDiagramViewModel PlateDiagramViewModel
		{
			get { return _plateDiagramViewModel; }
			set { SetProperty(ref _plateDiagramViewModel, value); }
		}

		/// <summary>
		/// True if the temperature settings or any scan, treatment, delay or repeat step anywhere
		/// in the tree reports errors; the visitor returns true on the first match.
		/// </summary>
		private bool MethodHasErrors()
		{
			if (TempSettingsViewModel.HasErrors) return true;

			return MethodPseudoStepViewModel.VisitStepVMs(x =>
				((x is ScanStepViewModel svm) && svm.HasErrors) ||
				(x is ProcessStepViewModel pvm) && pvm.HasErrors ||
				(x is TreatmentStepViewModel tvm) && tvm.HasErrors ||
				(x is DelayStepViewModel dvm) && dvm.HasErrors ||
				(x is RepeatStepViewModel rvm) && rvm.HasErrors
				);
		}

		private double marginBottom;
		public double MarginBottom { get { return marginBottom; } set { marginBottom = value; } }
		/// <summary>
		/// The bottom margin is the negated MarginBottom, so MarginBottom 20 gives Thickness(5, 5,
		/// 5, -20). The view is not notified when MarginBottom changes.
		/// </summary>
		public Thickness ScrollBorderMargin
		{
			get
			{
				return new Thickness(5, 5, 5, -MarginBottom);
			}
		}

		private double scrollBorderHeight;
		public double ScrollBorderHeight { get { return scrollBorderHeight; } set { scrollBorderHeight = value; Trace.WriteLine(string.Format("scrollborderheight:{0}", scrollBorderHeight)); } }

		private MethodPseudoStepViewModel _methodPseudoStepViewModel;
		public MethodPseudoStepViewModel MethodPseudoStepViewModel
		{
			get { return _methodPseudoStepViewModel; }
			set { _methodPseudoStepViewModel = value; }
		}
		private string _treatmentTime;
		public string TreatmentTime
		{
			get { return _treatmentTime; }
			set { SetProperty(ref _treatmentTime, value); }
		}

		/// <summary>
		/// Always the root pseudo-step's collection, so it reflects the replacement made in the
		/// constructor and every Clear and Add on that root.
		/// </summary>
		public ObservableCollection<StepViewModel> StepViewModels { get { return MethodPseudoStepViewModel.StepViewModels; } }

		/// <summary>
		/// Each change also refreshes CanCancel and re-queries SaveMethodCommand, because both
		/// depend on this flag.
		/// </summary>
		public bool ChangesMade
		{
			get { return _changesMade; }
			set
			{
				SetProperty(ref _changesMade, value);
				RaisePropertyChanged("CanCancel");
				SaveMethodCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// A temperature setpoint change only revalidates the AIP value of every AFA step, since
		/// that check depends on the setpoint. Returning false keeps the walk from stopping early.
		/// </summary>
		public void TempSetpointChanged(string tempSetpointText)
		{
			_methodPseudoStepViewModel.VisitStepVMs( stepViewModel => {
				if( stepViewModel is AFAStepViewModel afaStepViewModel)
				{
					afaStepViewModel.ValidateParameter(afaStepViewModel.AIP, "AIP");
				}
				return false;
			});
		}

		/// <summary>
		/// Both operands are evaluated, so MethodHasErrors walks the whole tree even when nothing
		/// has changed.
		/// </summary>
		public bool CanSave() //called by prism to enable/dis the save button
		{
			return ChangesMade & !MethodHasErrors();
		}
		/// <summary>
		/// Embedded editors can always cancel, which publishes MethodEditCanceled. Standalone
		/// editors can cancel only with unsaved changes.
		/// </summary>
		public bool CanCancel
		{
			get { return ChangesMade || IsEmbedded; }
		}
		public bool CanRemoveMethod() //called by prism to enable/dis the remove button
		{
			return !(SelectedMethod == null);
		}
		public bool HasMultipleColumns
		{
			get { return InstrumentConfiguration.HasMultipleColumns; }
		}
		public bool IsEmbedded
		{
			get { return _isEmbedded; }
			set { SetProperty(ref _isEmbedded, value); }
		}

		public bool UsesPlates
		{
			get { return InstrumentConfiguration.Instrument.UsesPlates(); }
		}
		public void TreatmentTimeChanged()
		{
			UpdateTreatmentTime();
		}

		/// <summary>
		/// Builds a temporary Method from the current view models and asks StepTimeCalculator for
		/// the total in milliseconds. Without a holder on an instrument that uses plates it shows
		/// "--" instead. For example, 90000 ms becomes a 1 min 30 s TimeSpan before FormatTimespan
		/// turns it into text.
		/// </summary>
		private void UpdateTreatmentTime()
		{
			if (!_loading)
			{
				var tempMethod = ConvertToMethod();

				if (tempMethod?.Holder != null || !InstrumentConfiguration.Instrument.UsesPlates())
				{
					var stepTimeCalculator = new StepTimeCalculator(tempMethod);
					string treatmentTimeText = TREATMENT_TIME_ERROR;
					// Exceptions of the listed type are swallowed here, which leaves
					// treatmentTimeText at the error text.
					ExceptionHandler.ExecuteAndIgnoreExceptions(() =>
					{
						//Get the result in millis
						var totalRunTime = stepTimeCalculator.CalculateTotalRunTime();

                        //If the result returned error, set the label accordingly and stop
                        if (totalRunTime < 0)
                            return;

                        //Create a time object from that result and format it
                        var ts             = TimeSpan.FromMilliseconds(totalRunTime);
						treatmentTimeText = SystemHelpers.FormatTimespan(ts);
					}, 
					typeof(SonoLabIgnoreResultException));

					TreatmentTime = "Run time: " + treatmentTimeText;
				}
				else
				{
					TreatmentTime = "Run time: --";
				}
			}
		}

		#region Commands
		public DelegateCommand ClearCommand { get; private set; }
		public DelegateCommand CancelCommand { get; private set; }
		public DelegateCommand NewMethodCommand { get; private set; }
		public DelegateCommand OpenMethodParametersCommand { get; private set; }
		public DelegateCommand NewStepCommand { get; private set; }
		public DelegateCommand SaveMethodCommand { get; private set; }
		public DelegateCommand RemoveMethodCommand { get; private set; }
		#endregion

		/// <summary>
		/// Picks a default method through DefaultMethodSelector and selects it through the
		/// SelectedMethod setter, which does the actual load. It returns false when the instrument
		/// is SonoLab8x, when there are unsaved changes, when no default exists, or when the
		/// selector throws; the exception is logged and shown, and result stays false.
		/// </summary>
		public bool LoadInitialMethod()
		{
			if (IsSonoLab8x)
				return false; //the SonoLab8x operator chooses the method to process from the methods page on the Control Tab. 

			bool result;

			if (ChangesMade) return false;

			result = false;
			Action LoadInitialMethod = () =>
			{
				var defaultMethodSelector = new DefaultMethodSelector( _methodRepository, _lastMethodViewedRepository, _methodAndPlateInfoCache, _permissionsManager);
				var method = defaultMethodSelector.SelectDefaultMethod();

				// Cleared first so that the SelectedMethod setter below does not show the discard
				// prompt.
				ChangesMade = false;
				if (method == null)
				{
					SelectedMethod = null;
					result = false;
				}
				else
				{
					SelectedMethod = method.Name;
					result = true;
				}
			};
			ExceptionHandler.ExecuteLogAndDisplayException(LoadInitialMethod, _logger);
			return result;
		}

		private SolidColorBrush panelColor = new SolidColorBrush(Color.FromRgb(255, 232, 236));
		public SolidColorBrush PanelColor
		{
			get { return panelColor; }
			set { SetProperty(ref panelColor, value); }
		}
		private List<string> _methodList = new List<string>();
		public List<string> MethodList
		{
			get { return _methodList; }
			set { SetProperty(ref _methodList, value); }
		}

		private List<string> _plateList = new List<string>();
		public List<string> PlateList
		{
			get { return _plateList; }
			set { SetProperty(ref _plateList, value); }
		}

		private string _methodName = "";
		public string MethodName
		{
			get { return _methodName; }
			set { SetProperty(ref _methodName, value); }
		}

		/// <summary>
		/// The version text of the loaded method. SaveMethod bumps it only when the user overwrites
		/// an existing method.
		/// </summary>
		private string MethodVersion { get; set; }

		/// <summary>
		/// Any assignment, including the ones made by Load and the reset paths, marks the method as
		/// changed. Callers that load set ChangesMade back to false afterwards.
		/// </summary>
		public string CreationNotes
		{
			get { return _creationNotes; }
			set
			{
				SetProperty(ref _creationNotes, value);
				ChangesMade = true;
			}
		}

		public string InputMessage
		{
			get { return inputMessage; }
			set { SetProperty(ref inputMessage, value); }
		}

		public int SelectedMethodIndex
		{
			get { return selectedMethodIndex; }
			set { SetProperty(ref selectedMethodIndex, value); }
		}

		public TempSettingsViewModel TempSettingsViewModel { get; }

		public bool RunDegas { get; set; }
		public bool AdjustWaterDuringMethod { get; set; }
		public float MinWaterAdjustmentInterval { get; set; }
		public float WaterAdjustmentLevelThreshold { get; set; }

		#region Method Dropdown

		// Method Name dropdown
		public string SelectedMethod
		{
			get { return _selectedMethod; }
			set
			{
				UIHelpers.Invoke(()=>
				{
					if (!DiscardUnsavedChanges())
					{
						RaisePropertyChanged("SelectedMethod");
					}
					else if (value == null)
					{
						_logger.Info("SelectedMethod: null");
						SetProperty(ref _selectedMethod, value);
						ClearSteps();
					}
					else
					{
						Method method = (Method)TryLoadMethod(value);
						if (method == null)
						{
							_logger.Info("SelectedMethod: TryLoadMethod returned null");
							return;
						}

						_logger.Info("SelectedMethod: " + value);
						// The tree, plate and name are reset before Load so that nothing from the
						// previous method is left over.
						MethodPseudoStepViewModel.StepViewModels.Clear();
						SelectedPlate = null;
						MethodName = string.Empty;
						ChangesMade = false;

						InitializePlateDiagram(method);

						Load(method, true);

						MethodName = value;
						MethodVersion = method.Version;
						SelectedStepViewModel = null;
						// Reset again because Load assigns SelectedPlate and CreationNotes, and
						// both setters mark the method as changed.
						ChangesMade = false;

						_createdOnAtLoad = method.CreatedOn;
						_createdByAtLoad = method.CreatedBy;

						// Recorded so that DefaultMethodSelector can reopen this method next time.
						_lastMethodViewedRepository.LastMethodAccessed = value;

						SetProperty(ref _selectedMethod, value);

						// Other screens learn the plate of the newly loaded method from this
						// event.
						_eventAggregator.GetEvent<Events.SelectedMethodPlateChanged>().Publish(SelectedPlate);
					}

					RemoveMethodCommand.RaiseCanExecuteChanged();
				}
				);
			}
		}

		/// <summary>
		/// A method without a holder, or whose holder is not a Plate, leaves the diagram as it is.
		/// </summary>
		private void InitializePlateDiagram(Method method)
		{
			var plate = method == null ? null : method.Holder as Plate;
			InitializePlateDiagram(plate);
		}

		private void InitializePlateDiagram(Plate plate)
		{
			if (plate != null)
			{
				InitializePlateDiagram(plate.EffectiveNumberOfColumns, plate.EffectiveNumberOfRows, plate.Is384, plate.Is1536);
			}
		}

		/// <summary>
		/// The diagram is rebuilt only if the column count, row count or a render flag differs from
		/// what it already shows. Samples are redrawn in every case. The selection mode is Columns
		/// when the transducer shape is Line and None otherwise.
		/// </summary>
		private void InitializePlateDiagram(int numberOfColumns, int numberOfRows, bool renderFourWells, bool renderSixteenWells)
		{
			if (!(PlateDiagramViewModel.ColumnCount == numberOfColumns && PlateDiagramViewModel.RowCount == numberOfRows && PlateDiagramViewModel.RenderFourWells == renderFourWells)  || 
				 !(PlateDiagramViewModel.RenderSixteenWells == renderSixteenWells) )
			{
				NumberOfColumns = numberOfColumns;
				NumberOfRows = numberOfRows;
				var plateDiagramSelectionMode = InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line ? PlateDiagramSelectionMode.Columns : PlateDiagramSelectionMode.None;
				PlateDiagramViewModel.Initialize(NumberOfColumns, NumberOfRows, UIOrientation.Landscape, plateDiagramSelectionMode, allowUISelection: true, renderFourWells, renderSixteenWells);
				PlateDiagramViewModel.DisplaySequenceNumbers = false;
			}
			RefreshSamplesDisplay();
		}

		/// <summary>
		/// Returns whatever the repository put into the out parameter. A result that is not
		/// loadable shows a warning. An exception shows a warning and returns null, which makes the
		/// SelectedMethod setter abort.
		/// </summary>
		private IMethod TryLoadMethod(string methodName)
		{
			IMethod method;
			try
			{
				var result = _methodRepository.GetMethod(methodName, out method);
				if (!result.IsLoadableMethod())
				{
					var resultDescription = result.ToDescription();
					var message = resultDescription + "\n\nMethod: " + methodName;
					_logger.Warn(message);
					StaticDialogBoxManager.ShowMessage(message, "Cannot Load Method", MessageBoxButton.OK, MessageBoxImage.Warning, 0, MessageBoxResult.OK);
				}
			}
			catch (Exception ex)
			{
				method = null;
				var message = "Unknown error while loading method\n\n" + ex.Message + 
				              "\n\nMethod: " + methodName;
				_logger.Warn(message, ex);
				StaticDialogBoxManager.ShowMessage(message, "Cannot Load Method", MessageBoxButton.OK,
					MessageBoxImage.Warning, 0, MessageBoxResult.OK);
			}
			return method;
		}
		#endregion

		private string _validationErrorMessage;
		public string ValidationErrorMessage
		{
			get { return _validationErrorMessage; }
			set { SetProperty(ref _validationErrorMessage, value); }
		}

		/// <summary>
		/// Rechecks the parameters whose validity depends on the selected plate: PIP and AIP on AFA
		/// steps, the three dither radii on process steps and the B dither radius on scan steps. It
		/// is called after every plate change.
		/// </summary>
		private void RevalidatePIPandAIPandDither()
		{
			_methodPseudoStepViewModel.VisitStepVMs( step => { 
				if (step is AFAStepViewModel afaStepViewModel)
				{
					afaStepViewModel.ValidateParameter(afaStepViewModel.PIP, "PIP");
					afaStepViewModel.ValidateParameter(afaStepViewModel.AIP, "AIP");
				}

				if( step is ProcessStepViewModel processStepViewModel)
				{
					processStepViewModel.ValidateParameter(processStepViewModel.ADitherRadius, "ADitherRadius");
					processStepViewModel.ValidateParameter(processStepViewModel.BDitherRadius, "BDitherRadius");
					processStepViewModel.ValidateParameter(processStepViewModel.CDitherRadius, "CDitherRadius");
				}
				if (step is ScanStepViewModel scanStepViewModel)
				{
					scanStepViewModel.ValidateParameter(scanStepViewModel.BDitherRadius, "BDitherRadius");
				}
				return false;
			});

		}

		public IHolder CurrentHolder { get; set; }

		/// <summary>
		/// A case-insensitive match with the current plate is ignored. A plate that is not editable
		/// is rejected with a message and leaves the selection unchanged. If the lookup throws, the
		/// name is still taken, with a null holder. On success the diagram is resized, the method
		/// is marked changed, the run time and dependent parameters are recomputed and the plate is
		/// published.
		/// </summary>
		public string SelectedPlate
		{
			get { return _selectedPlate; }
			set
			{
				if (StringExtensionMethods.CaseInsensitiveEquals(_selectedPlate, value))
					return;

				IHolder holder = null;
				if (value != null)
				{
					try
					{
						var result = _holderRepository.GetHolder(value, out holder);

						if (!result.IsEditable())
						{
							var message = result.ToDescription() + "\n\nPlate: " + value +
							              "\n\nPlease select another plate definition.";
							_logger.Warn(message);
							StaticDialogBoxManager.ShowMessage(message, "Cannot Select Plate", MessageBoxButton.OK,
								MessageBoxImage.Warning, 0, MessageBoxResult.OK);

							return;
						}
					}
					catch(Exception ex)
					{
						var message = "Cannot load plate\n\nPlate: " + value +
						              "\n\nPlease select another plate definition.";
						_logger.Warn(message, ex);
						StaticDialogBoxManager.ShowMessage(message, "Cannot Select Plate", MessageBoxButton.OK,
							MessageBoxImage.Warning, 0, MessageBoxResult.OK);
					}
				}

				SetProperty(ref _selectedPlate, value);

				CurrentHolder = holder;
				// With a null holder this cast passes null, and InitializePlateDiagram then leaves
				// the diagram untouched.
				InitializePlateDiagram((Plate)CurrentHolder);
				ChangesMade = true;
				UpdateTreatmentTime();

				RevalidatePIPandAIPandDither();

				_eventAggregator.GetEvent<Events.SelectedMethodPlateChanged>().Publish(SelectedPlate);
			}
		}

		/// <summary>
		/// The composite step that HandleAddStep inserts new steps into. NewStep sets it to the
		/// root before the step dialog opens.
		/// </summary>
		public CompositeStepViewModel ParentStepVM
		{
			get
			{
				return _parentStep;
			}
			set
			{
				SetProperty(ref _parentStep, value);
			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				SetProperty(ref isSelected, value);
			}
		}

		public Visibility SaveAsVisibility
		{
			get
			{
				return saveAsVisibility;
			}
			set
			{
				SetProperty(ref saveAsVisibility, value);
			}
		}

		/// <summary>
		/// Editing is disabled for INVALID, LE220PforSL8x and None instruments.
		/// </summary>
		public bool IsEnabled => InstrumentType != InstrumentType.INVALID &&
		                         InstrumentType != InstrumentType.LE220PforSL8x &&
		                         InstrumentType != InstrumentType.None;

		public bool IsSonoLab8x => InstrumentType == InstrumentType.LE220PforSL8x;

		public InstrumentType InstrumentType { get; set; }

		/// <summary>
		/// The pseudo-step root is created before the commands, and the method and plate lists are
		/// filled before TempSettingsViewModel exists. Event subscriptions and the diagram's
		/// Changed handler are attached last, and the water settings default to the tag defaults.
		/// </summary>
		public MethodEditorUserControlViewModel(IMethodRepository methodRepository, IHolderRepository holderRepository, ILastMethodViewedRepository lastMethodViewedRepository, IPermissionsManager permissionManager, PlateDiagramViewModel plateDiagramViewModel, IMethodAndPlateInfoCache methodAndPlateInfoCache, IMethodTemplateRepository methodTemplateRepository, IInstrumentStatus instrumentStatus, IUnityContainer container)
		{
			_methodRepository = methodRepository;
			_holderRepository = holderRepository;
			_lastMethodViewedRepository = lastMethodViewedRepository;
			_permissionsManager = permissionManager;
			_methodAndPlateInfoCache = methodAndPlateInfoCache;
			_methodTemplateRepository = methodTemplateRepository;
			_instrumentStatus = instrumentStatus;
			_container = container;
			InstrumentType = InstrumentType.INVALID;
			PlateDiagramViewModel = plateDiagramViewModel;
			_editedMethodPropertyProvider = new EditedMethodPropertyProvider(this);
			MethodPseudoStepViewModel = new MethodPseudoStepViewModel(this);

			ClearCommand = new DelegateCommand(ClearSteps);
			NewMethodCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(() => NewMethod(), _logger);
			NewStepCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(NewStep, _logger);
			OpenMethodParametersCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(OpenMethodParameters, _logger);
			SaveMethodCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(SaveMethod, CanSave, _logger, false);
			CancelCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Cancel, _logger);
			RemoveMethodCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(RemoveMethod, CanRemoveMethod, _logger, false);

			// Without the shared data folder the application shows an error and shuts down.
			if (!Directory.Exists("C:\\Users\\Public\\Documents\\Taldarix\\SonoLab 10"))
			{
				var message = "SonoLab 10 directory with methods, plates, sqlite database not found. Shutting down.";
				StaticDialogBoxManager.ShowMessage(message, "Missing Folders", MessageBoxButton.OK, MessageBoxImage.Error, 0, MessageBoxResult.OK);
				_logger.Warn(message);
				Application.Current.Shutdown();
			}

			MethodList = GetMethodList();
			PlateList = GetPlateList();
			TempSettingsViewModel = new TempSettingsViewModel(this);
			ValidationErrorMessage = string.Empty;
			// The constructor only sets up defaults and must not leave the editor dirty.
			ChangesMade = false;

			_eventAggregator.GetEvent<Events.RefreshPlateList>().Subscribe(RefreshPlateList);
			_eventAggregator.GetEvent<Events.SelectedInstrumentTypeChanging>().Subscribe(HandleInstrumentTypeChanging);
			_eventAggregator.GetEvent<Events.SelectedInstrumentTypeChanged>().Subscribe(HandleInstrumentTypeChanged);
			_eventAggregator.GetEvent<Events.AddStep>().Subscribe(HandleAddStep);
			_eventAggregator.GetEvent<UserCurrentUserChanged>().Subscribe(HandleCurrentUserChanged);
			_eventAggregator.GetEvent<Events.MethodEditBegan>().Subscribe(HandleMethodEditBegan);
			_eventAggregator.GetEvent<MethodOrPlateDefFilesChanged>().Subscribe(HandleFilesChanged);
			PlateDiagramViewModel.Changed += HandlePlateDiagramChanged;

			RunDegas = true;
			AdjustWaterDuringMethod = Convert.ToBoolean(TagLookup.Singleton.GetTag("Method.AdjustWaterDuringMethod").Default);
			MinWaterAdjustmentInterval = Convert.ToSingle(TagLookup.Singleton.GetTag("Method.MinWaterAdjustmentInterval").Default);
			WaterAdjustmentLevelThreshold = Convert.ToSingle(TagLookup.Singleton.GetTag("Method.WaterAdjustmentLevelThreshold").Default);
		}

		public void SetMethodPropertyProvider()
		{
			MethodPropertyProvider.Instance = _editedMethodPropertyProvider;
		}

		#region Instrument Type Changed Handlers
		/// <summary>
		/// The lists are refreshed on every file change. The initial method is reloaded only when
		/// the editor is visible or this is the standalone editor. It is not reloaded during a
		/// save, because the save's own file writes would otherwise reload the method while Save is
		/// still selecting it.
		/// </summary>
		private void HandleFilesChanged(List<FileChangeEventArg> e)
		{
			Trace.WriteLine("Refreshing method editor method and plate lists due to file change(s)");
			RefreshMethodList();
			if ((InstrumentConfiguration.ApplicationType.IsSonoLab() && _instrumentStatus.IsMethodEditorVisible || 
                InstrumentConfiguration.ApplicationType.IsMethodAndPlateEditor()) && !_methodSaveInProgress)
			{
				LoadInitialMethod();
            }
            RefreshPlateList();
		}
		private bool _methodSaveInProgress = false;

		private void HandleMethodEditBegan()
		{
			RefreshMethodList();
			RefreshPlateList();
		}

		private void HandleCurrentUserChanged(User e)
		{
			RefreshMethodList();
		}

		/// <summary>
		/// Creates an empty step of the named type under ParentStepVM. Scan and process steps
		/// become the selected step so the diagram can edit their positions. Other steps clear the
		/// selection unless the new step lies beneath the selected one. The run time is recomputed
		/// afterwards.
		/// </summary>
		private void HandleAddStep(string stepType)
		{
			lock (StepVMLockObject) //required by ObservableCollection<T>.Add
			{
				StepViewModel createdStepVM = null;
				if (stepType == "ProcessStep")
				{
					var processStepVM = new ProcessStepViewModel(new ProcessStep(), this.ParentStepVM);
					createdStepVM = processStepVM;
					if (!InstrumentConfiguration.HasMultipleColumns)
					{
						// On an instrument with a single column, a new process step starts with
						// A1 as its only sample, so it is not left without samples.
						processStepVM.SampleLocations.Add(new HolderInfo(HolderPosition.A1, null));
					}
					ParentStepVM.StepViewModels.Add(processStepVM);
					RefreshSamplesDisplay();
				}
				else if (stepType == "RepeatStep")
				{
					createdStepVM = new RepeatStepViewModel(new RepeatStep(), this.ParentStepVM);
					ParentStepVM.StepViewModels.Add(createdStepVM);
				}
				else if (stepType == "DelayStep")
				{
					createdStepVM = new DelayStepViewModel(new DelayStep(), this.ParentStepVM);
					ParentStepVM.StepViewModels.Add(createdStepVM);
				}
				else if (stepType == "ScanStep")
				{
					// Cleared before the scan step is added so the diagram shows only the new
					// scan's range, taken from the last root step.
					SelectedStepViewModel = null;
					createdStepVM = new ScanStepViewModel(new ScanStep(), this.ParentStepVM);
					ParentStepVM.StepViewModels.Add(createdStepVM);
					ShowSamplesForSelectedScan(StepViewModels.Last());
				}
				else if (stepType == "TreatmentStep")
				{
					createdStepVM = new TreatmentStepViewModel(new TreatmentStep(), this.ParentStepVM);
					ParentStepVM.StepViewModels.Add(createdStepVM);
				}
				else if (stepType == "PromptStep")
				{
					createdStepVM = new PromptStepViewModel(new PromptStep(), this.ParentStepVM);
					ParentStepVM.StepViewModels.Add(createdStepVM);
				}

				if (createdStepVM is ScanStepViewModel || createdStepVM is ProcessStepViewModel)
				{
					SelectedStepViewModel = createdStepVM;
				}
				else if (!createdStepVM.HasAncestor(SelectedStepViewModel))
				{
					SelectedStepViewModel = null;
				}

				UpdateTreatmentTime();
			}
		}

		/// <summary>
		/// Only a pending change is vetoed, and only when the user declines to discard edits. An
		/// earlier cancel is left as it is.
		/// </summary>
		private void HandleInstrumentTypeChanging(SelectedInstrumentTypeChangedArg arg)
		{
			if (!arg.Cancel && !DiscardUnsavedChanges())
			{
				arg.Cancel = true;
			}
		}

		/// <summary>
		/// Returns true when there is nothing to lose or the user answers Yes, and false only for
		/// No.
		/// </summary>
		private bool DiscardUnsavedChanges()
		{
			if (ChangesMade)
			{
				var result = StaticDialogBoxManager.ShowMessage("Method has unsaved changes, do you want to discard them?", "Method Has Changed", MessageBoxButton.YesNo,
					MessageBoxImage.Question);

				if (result == MessageBoxResult.No)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The method cache is cleared and the template repository is resolved again from the
		/// container, then its template files are ensured. ChangesMade is forced false before the
		/// reload, inside it and after it, because each refresh and load step can set it.
		/// </summary>
		private void HandleInstrumentTypeChanged(InstrumentType newInstrumentType)
		{
			_methodRepository.ClearCache();

			_methodTemplateRepository = _container.Resolve<IMethodTemplateRepository>();

			_methodTemplateRepository.EnsureTemplateFiles();	//adding .ensureTemplateFiles call here because switching instruments is a adminrole only operation, so no 
																//default can be established due to database constraints in early registration

			//set false because loading methods will cause the UI to be disabled otherwise
			ChangesMade = false;

			InstrumentType = newInstrumentType;
			RaisePropertyChanged("IsEnabled");
			RaisePropertyChanged("IsSonoLab8x");
			RaisePropertyChanged("HasMultipleColumns");
			RaisePropertyChanged("UsesPlates");

			//setting changesmade false again
			UIHelpers.UseWaitCursor(() =>
			{
				// An enabled instrument gets fresh lists and an empty editor, then its initial
				// method. If none is loaded, the temperature settings are initialized to defaults.
				// A disabled instrument gets a null method list and an empty editor.
				if (IsEnabled)
				{
					RefreshPlateList();
					RefreshMethodList();
					ClearSteps();
					PlateDiagramViewModel.Clear();
					ChangesMade = false;
					if (!LoadInitialMethod())
					{
						TempSettingsViewModel.Initialize();
					}
				}
				else
				{
					MethodList = null;
					SelectedMethod = null;
					ClearSteps();
					PlateDiagramViewModel.Clear();
				}
			});
			ChangesMade = false;
		}

		#endregion

		#region Helper Methods

		private void RefreshPlateList()
		{
			PlateList = GetPlateList();
		}

		private void RefreshMethodList()
		{
			MethodList = GetMethodList();
		}

		/// <summary>
		/// Only user changes reach the body: a user selection on the diagram marks the method dirty
		/// and writes the positions into the selected step.
		/// </summary>
		private void HandlePlateDiagramChanged()
		{
			if (!_suppressUpdateFromPlateDiagram)
			{
				ExceptionHandler.ExecuteLogAndDisplayException(() =>
				{
					ChangesMade = true;
					UpdateSelectedStepViewModelFromPlateDiagram();
				}, _logger);
			}
		}

		private StepViewModel _selectedStepViewModel;
		/// <summary>
		/// Acts only on instruments with multiple columns and only when the value differs. It
		/// unmarks the old step, marks and configures the new one, and redraws the diagram. The
		/// dirty flag is restored in finally, because selecting a step does not edit the method.
		/// </summary>
		public StepViewModel SelectedStepViewModel
		{
			get { return _selectedStepViewModel; }
			set
			{
				if (HasMultipleColumns && SelectedStepViewModel != value)
				{
					var savedChangesMade = ChangesMade;
					try
					{
						UnselectStep();
						SetProperty(ref _selectedStepViewModel, value);
						SelectStep();
						RefreshSamplesDisplay();
					}
					finally
					{
						ChangesMade = savedChangesMade;
					}
				}
			}
		}
		/// <summary>
		/// Scan steps allow a column-range selection. Process steps allow UI selection only with a
		/// Line transducer shape, where the mode is Columns, and with mode None otherwise. Any
		/// other step disables selection on the diagram.
		/// </summary>
		private void SelectStep()
		{
			if (SelectedStepViewModel is ScanStepViewModel)
			{
				PlateDiagramViewModel.AllowUISelection = true;
				PlateDiagramViewModel.SelectionMode = PlateDiagramSelectionMode.ColumnRange;
				SelectedStepViewModel.IsSelected = true;
			}
			else if (SelectedStepViewModel is ProcessStepViewModel)
			{
				PlateDiagramViewModel.AllowUISelection = InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line;
				PlateDiagramViewModel.SelectionMode = InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line ? PlateDiagramSelectionMode.Columns : PlateDiagramSelectionMode.None;
				SelectedStepViewModel.IsSelected = true;
			}
			else
			{
				PlateDiagramViewModel.AllowUISelection = false;
			}
		}
		private void UnselectStep()
		{
			if (SelectedStepViewModel != null)
			{
				SelectedStepViewModel.IsSelected = false;
			}
		}

		/// <summary>
		/// With a Line transducer shape, a scan step takes the first and last selected columns as
		/// its range. For example, a selection of columns 3, 4 and 5 gives start 3 and end 5, and
		/// no selection gives None for both. A process step replaces its samples with the
		/// selection. Other shapes only recompute the run time.
		/// </summary>
		public void UpdateSelectedStepViewModelFromPlateDiagram()
		{
			if (SelectedStepViewModel != null)
			{
				if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line)
        {
					var sampleSelections = PlateDiagramViewModel.GetSelectedColumns();

					if (SelectedStepViewModel is ScanStepViewModel svm)
					{
						var selectedSampleCount = sampleSelections.Count();
						if (selectedSampleCount == 0)
						{
							svm.StartLocation = HolderPosition.None;
							svm.EndLocation = HolderPosition.None;
						}
						else
						{
							svm.StartLocation = sampleSelections[0];
							svm.EndLocation = sampleSelections[selectedSampleCount - 1];
						}
					}
					else if (SelectedStepViewModel is ProcessStepViewModel psvm)
					{
						psvm.SampleLocations = sampleSelections.Select(holderPosition => new HolderInfo(holderPosition, null)).ToList();
					}
				}
				UpdateTreatmentTime();
			}
		}

		/// <summary>
		/// With no selected step the diagram shows every sample in the method. Otherwise it shows
		/// only the selected process or scan step. The suppression flag is cleared in finally, so a
		/// failure cannot leave diagram edits ignored.
		/// </summary>
		public void RefreshSamplesDisplay()
		{
			try
			{
				_suppressUpdateFromPlateDiagram = true;

				ClearPlateDiagram(false);
				if (_selectedStepViewModel == null)
				{ // Show all samples in the method on the plate diagram
					ShowSamplesForProcessAndScanStepsInMethod();
				}
				else
				{
					switch (_selectedStepViewModel)
					{
						case ProcessStepViewModel processViewModel:
							ShowSamplesForSelectedProcess(processViewModel);
							break;
						case ScanStepViewModel scanViewModel:
							ShowSamplesForSelectedScan(_selectedStepViewModel);
							break;
					}
				}
			}
			finally
			{
				_suppressUpdateFromPlateDiagram = false;
			}
		}

		/// <summary>
		/// Line shapes select whole columns and Point shapes select single wells. Any other shape
		/// leaves the diagram empty.
		/// </summary>
		internal void SetPlateDiagramPositions(List<HolderPosition> positions)
		{
			if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line)
			{
				PlateDiagramViewModel.SetColumns(positions);
			}
			else if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Point)
			{
				PlateDiagramViewModel.SetWells(positions);
			}
		}

		/// <summary>
		/// Clearing the selection can raise the diagram's Changed event, so the dirty flag is saved
		/// and restored around it.
		/// </summary>
		public void ClearPlateDiagram(bool fromUI)
		{
			var changesMade = ChangesMade;
			PlateDiagramViewModel.ClearSelection();

			ChangesMade = changesMade;
		}

		/// <summary>
		/// Needs a plate and no selected step. The tree is turned into a Method so the whole
		/// hierarchy is visited. Process sample positions are added only once, while scan columns
		/// are appended without a duplicate check.
		/// </summary>
		public void ShowSamplesForProcessAndScanStepsInMethod() // for the entire method, using methodpseudostep and stepviewmodel
		{
			if (SelectedPlate == null)
				return;

			var positions = new List<HolderPosition>();
			if (SelectedStepViewModel == null)
			{
				ClearPlateDiagram(false);

				var method = ConvertToMethod();
				method.VisitSteps(step =>
				{
					if (step is ProcessStep processStep)
					{
						foreach (var hi in processStep.SampleLocations)
						{
							var sample = hi.Position;
							if (!positions.Contains(sample))
							{
								positions.Add(sample);
							}
						}
					}
					else
						if (step is ScanStep scanStep)
						{
							foreach (var sample in scanStep.SampleColumns)
							{
								positions.Add(sample);
							}
						}
					return false;
				});

				SetPlateDiagramPositions(positions);
			}
		}

		private void ShowSamplesForSelectedProcess(ProcessStepViewModel processStepVM)
		{
			if (processStepVM.SampleLocations == null)
				return;

			//get all the HolderPosition from the holderInfo.
			var positions = processStepVM.SampleLocations.Select(holderInfo => holderInfo.Position).ToList();			

			SetPlateDiagramPositions(positions);
		}

		/// <summary>
		/// The parameter hides the property of the same name. A step that is not a scan step gives
		/// an empty range, which just clears the diagram.
		/// </summary>
		public void ShowSamplesForSelectedScan(StepViewModel SelectedStepViewModel)
		{
			List<HolderPosition> positions = new List<HolderPosition>();

			ClearPlateDiagram(false);

			List<HolderInfo> range = new List<HolderInfo>();

			ScanStepViewModel ss = SelectedStepViewModel as ScanStepViewModel;
			if (ss != null)
			{
				range = GetSampleRangeForScanStepStartEnd(ss.StartLocation, ss.EndLocation);
			}

			foreach (var holderInfo in range)
			{
				positions.Add(holderInfo.Position);
			}

			SetPlateDiagramPositions(positions);
		}

		/// <summary>
		/// Get Sample Range for scan step start/end
		/// </summary>
		/// <param name="startLocation"></param>
		/// <param name="endLocation"></param>
		/// <returns></returns>
		private List<HolderInfo> GetSampleRangeForScanStepStartEnd(HolderPosition startLocation, HolderPosition endLocation)
		{
			List<HolderInfo> holders = new List<HolderInfo>();
			for (int i = (int)startLocation; i <= (int)endLocation; i = i + 8)
			{
				holders.Add(new HolderInfo((HolderPosition)i));
			}
			return holders;
		}

		#endregion

		/// <summary>
		/// Validates first, then asks for a name. The name is sanitized for the file system. When
		/// an existing method is overwritten, its loaded version is bumped, so "3" becomes "4" and
		/// text that does not parse becomes "1". The flag set around Save keeps HandleFilesChanged
		/// from reloading during the write.
		/// </summary>
		public void SaveMethod()
		{
			Method methodToSave = ConvertToMethod();

			if (!Validate(methodToSave)) return;
				
			var saveAsDialogViewModelToUse = new SaveAsViewModel(_methodRepository)
			{
				Title = "Save Method As",
				Name = MethodName
			};

			if (StaticDialogBoxManager.ShowDialog(saveAsDialogViewModelToUse).GetValueOrDefault())
			{
				try
				{
					_methodSaveInProgress = true;
					MethodName = FileSystemHelpers.SanitizeFileName(saveAsDialogViewModelToUse.Name);
					if (saveAsDialogViewModelToUse.OverwriteRequested)
					{
						if (int.TryParse(MethodVersion, out int value))
						{
							value++;
                            methodToSave.Version = value.ToString();
						}
						else
						{
							methodToSave.Version = 1.ToString();
						}
					}
					Save(methodToSave);
				}
				finally
				{
					_methodSaveInProgress = false;
				}
			}
		}

		/// <summary>
		/// An empty sanitized name aborts with a message. A name not yet in the repository counts
		/// as a new method, and new methods keep the creation data from ConvertToMethod. Existing
		/// methods keep their loaded creator and date, and a MinValue date is replaced with now.
		/// After the write the list is refreshed, the method is granted to the current user and
		/// reselected, and MethodEditSaved is published.
		/// </summary>
		private void Save(Method methodToSave)
		{
			bool newMethod = false;
			string methodName = FileSystemHelpers.SanitizeFileName(MethodName);
			if (string.IsNullOrEmpty(methodName))
			{
				StaticDialogBoxManager.ShowMessage("Please enter a method name", "No Method Name",
					MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			if (!_methodRepository.Exists(methodName))
			{
				newMethod = true;
			}

			methodToSave.Name = methodName;
			methodToSave.CreationNotes = CreationNotes;
			methodToSave.TempSetpoint = TempSettingsViewModel.TempSetpoint.ToSingle(0f);
			methodToSave.MinRunningTemp = TempSettingsViewModel.TempMin.ToSingle(0f);
			methodToSave.MaxRunningTemp = TempSettingsViewModel.TempMax.ToSingle(0f);

			if (!newMethod)
			{
				methodToSave.CreatedOn = _createdOnAtLoad == DateTime.MinValue ? DateTime.Now : _createdOnAtLoad;
				methodToSave.CreatedBy = _createdByAtLoad;
			}

			_methodRepository.SaveMethod(methodToSave, true, newMethod);
			
			MethodName = methodToSave.Name;
			MethodList = GetMethodList();

			_permissionsManager.AddMethodToUser(MethodName);
			// Cleared before SelectedMethod is reassigned, so the reload does not prompt to
			// discard changes.
			ChangesMade = false;
			SelectedMethod = MethodName;
			_eventAggregator.GetEvent<Events.MethodEditSaved>().Publish(MethodName);
		}

		#region Remove Method
		/// <summary>
		/// Other screens are asked through DeletingMethod whether the method is scheduled, which
		/// fills UsedInSchedule before the prompt is built. Yes deletes, No archives and Cancel
		/// does nothing. MethodDeleted is published only after a delete or a completed archive.
		/// </summary>
		public void RemoveMethod()
		{
			string methodName = MethodName;
			Events.DeletingMethodArg dm = new Events.DeletingMethodArg() { MethodName = methodName, UsedInSchedule = false };
			_eventAggregator.GetEvent<Events.DeletingMethod>().Publish(dm);

			string caption = "";
			if (dm.UsedInSchedule)
			{
				caption = "The method is used in the schedule.\n\n";
			}

			caption += "Press Delete to delete the method file.\nPress Archive to move the method file into the method archive directory.\nPress Cancel to cancel this operation.";

			if (ChangesMade)
			{
				caption = "Method contains unsaved changes!\n\n" + caption;
			}
			var result = StaticDialogBoxManager.ShowMessage(caption, "Delete Method", MessageBoxButton.YesNoCancel,
				MessageBoxImage.Question, 0, MessageBoxResult.OK, "Delete", "Archive");
			if (result == MessageBoxResult.Yes)
			{
				_methodRepository.DeleteMethod(MethodName);
			}
			else if (result == MessageBoxResult.No)
			{
				if (!ArchiveMethod())
					return;
			}
			else if (result == MessageBoxResult.Cancel)
				return;

			_eventAggregator.GetEvent<Events.MethodDeleted>().Publish(methodName);

		}

		/// <summary>
		/// If an archived copy already exists, the user chooses between overwriting (the No result,
		/// labelled Overwrite) and archiving a copy (the Yes result). Cancel returns false, and
		/// nothing is archived.
		/// </summary>
		private bool ArchiveMethod()
		{
			bool overwrite = false;
			if (_methodRepository.IsMethodArchived(MethodName))
			{
				var result = StaticDialogBoxManager.ShowMessage(
					"Press Overwite to overwrite the existing archived method.\nPress Copy to archive a copy of the method file as " +
					MethodName + "_copy.\nPress Cancel to cancel this operation.", "Method exists in Archive directory",
					MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk,
					0, MessageBoxResult.OK, "Overwrite", "Copy");
				if (result == MessageBoxResult.Cancel)
				{
					return false;
				}
				if (result == MessageBoxResult.No)
				{
					overwrite = true;
				}
			}

			_methodRepository.ArchiveMethod(MethodName, overwrite);
			return true;

		}
		#endregion

		/// <summary>
		/// Step errors block the save on their own. Otherwise every structural problem (plate,
		/// empty method, process samples, repeat contents, required process or scan steps,
		/// treatment or delay inside process steps, scan positions) is collected into one message,
		/// and any entry fails the save.
		/// </summary>
		private bool Validate(Method methodToSave)
		{
			if (MethodHasErrors())
			{
				StaticDialogBoxManager.ShowMessage(
													"Method contains errors and cannot be saved.\n" +
													"Please fix all indicated errors before continuing.", "Invalid Method",
													MessageBoxButton.OK,
													MessageBoxImage.Exclamation);
				return false;
			}
			else
			{
				StringBuilder str = new StringBuilder();

				if (string.IsNullOrEmpty(methodToSave.HolderName) && InstrumentConfiguration.Instrument.UsesPlates())
				{
					// Hides the Save As control whenever a plate is required but missing.
					SaveAsVisibility = Visibility.Hidden;
					str.AppendLine("\nNo plate is selected.");
				}
				else
				{
					SaveAsVisibility = Visibility.Visible;
				}

				if (methodToSave.MethodSteps.Count == 0)
				{
					str.AppendLine("\nMethod contains no steps.");
				}
				else
				{
					if (InstrumentConfiguration.Instrument.CanHaveProcessSteps() && !methodToSave.ProcessStepsHaveSamples())
					{
						str.AppendLine("\nA Process step within the Method contains no samples.");
					}
					
					if (!methodToSave.RepeatStepsHaveInnerSteps())
					{
						str.AppendLine("\nA Repeat step within the Method contains no inner steps.");
					}
					
					if (InstrumentHelpers.CanUseScanSteps())
					{
						if (!methodToSave.HasScanSteps() && !methodToSave.HasProcessSteps())
						{
							str.AppendLine("\nMethod contains no Process or Scan steps.");
						}
					}
					else
					{
						if (InstrumentConfiguration.Instrument.CanHaveProcessSteps() && !methodToSave.HasProcessSteps())
						{
							str.AppendLine("\nMethod contains no Process steps.");
						}
					}
					if (InstrumentConfiguration.Instrument.CanHaveProcessSteps() && !methodToSave.ProcessStepsHaveTreatmentOrDelaySteps())
					{
						str.AppendLine("\nA Process step within the Method contains no Treatment or Delay steps.");
					}
					
					if ( InstrumentHelpers.CanUseScanSteps() && methodToSave.ScanStepHasInvalidPositions())
					{
						str.AppendLine("\nMethod contains a Scan step with invalid start or end positions.");
					}
				}

				if (str.Length > 0)
				{
					StaticDialogBoxManager.ShowMessage(str.ToString(), "Invalid Method",
						MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return false;
				}
				else return true;
			}
		}

		/// <summary>
		/// Empties the tree, diagram, plate, selection and name, then recomputes the run time. The
		/// flag is cleared last because clearing the plate marks the method as changed.
		/// </summary>
		private void ClearSteps()
		{
			MethodPseudoStepViewModel.StepViewModels.Clear();
			ClearPlateDiagram(false);
			SelectedPlate = null;
			SelectedStepViewModel = null;
			MethodName = string.Empty;
			UpdateTreatmentTime();
			ChangesMade = false;
		}

		/// <summary>
		/// A blank template leaves the method null and starts an empty method. Any other template
		/// must load from the template repository, or the command stops with a warning. Both paths
		/// queue their work on the UI dispatcher and return true at once.
		/// </summary>
		public bool NewMethod()
		{
			if (!DiscardUnsavedChanges())
				return false;

			var viewModel = _container.Resolve<SelectMethodTemplateViewModel>();
			if (StaticDialogBoxManager.ShowDialog(viewModel).GetValueOrDefault())
			{
				SelectMethodTemplateViewModel.TemplateInfo template = viewModel.SelectedTemplate;
				IMethod method = null;

				if (!template.IsBlankMethod)
				{
					var result = _methodTemplateRepository.GetMethod(template.Name, out method);
					if (!result.IsLoadableMethod())
					{
						StaticDialogBoxManager.ShowMessage("Could not load template: " + template.Name, "Invalid Method Template", MessageBoxButton.OK, MessageBoxImage.Warning, 0, MessageBoxResult.OK);
						return false;
					}
				}

				if (method == null)
				{
					NewBlankMethod();
				}
				else
				{
					NewMethodFromTemplate((Method)method);
				}
				ChangesMade = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The template is loaded like a saved method, but without a name, notes or a selected
		/// method, so saving it asks for a new name. Load is told not to warn, so a template
		/// without a plate simply has none.
		/// </summary>
		private void NewMethodFromTemplate(Method methodTemplate)
		{
			UIHelpers.InvokeAsync(() =>
			{
				ExceptionHandler.ExecuteLogAndDisplayException(() =>
				{
					MethodPseudoStepViewModel.StepViewModels.Clear();
					PlateDiagramViewModel.Clear();
					SelectedPlate = null;
					ChangesMade = false;
					SelectedMethod = null;
					methodTemplate.Name = string.Empty;
					methodTemplate.CreationNotes = string.Empty;

					InitializePlateDiagram(methodTemplate);

					Load(methodTemplate, false);
				}, _logger);
			});
		}

		/// <summary>
		/// Clears everything and sets the temperature setpoint back to its tag default, formatted
		/// by that tag. The dirty flag is cleared after CreationNotes, because that setter marks
		/// the method as changed.
		/// </summary>
		private void NewBlankMethod()
		{
			UIHelpers.InvokeAsync(() =>
			{
				ExceptionHandler.ExecuteLogAndDisplayException(() =>
				{
					MethodPseudoStepViewModel.StepViewModels.Clear();
					PlateDiagramViewModel.Clear();
					SelectedPlate = null;
					CurrentHolder = null;

					var tempTag = TagLookup.Singleton.GetTag(TempSettingsViewModel, "TempSetpoint");
					TempSettingsViewModel.TempSetpoint = tempTag.FormatDecimal(Convert.ToSingle(tempTag.Default));

					MethodName = string.Empty;
					ChangesMade = false;
					SelectedMethod = null;
					CreationNotes = string.Empty;
					ChangesMade = false;
					UpdateTreatmentTime();
				}, _logger);
			});
		}

		/// <summary>
		/// An embedded editor tells its host through MethodEditCanceled. A standalone editor with
		/// no selection starts a blank method. Otherwise the selected method is set to null and
		/// back, which makes the setter reload it from disk.
		/// </summary>
		private void Cancel()
		{
			if (!DiscardUnsavedChanges())
				return;

			ChangesMade = false;

			if (IsEmbedded)
			{
				_eventAggregator.GetEvent<Events.MethodEditCanceled>().Publish();
			}
			else
			{

				if (SelectedMethod == null)
				{
					NewBlankMethod();
				}
				else
				{
					var temp = SelectedMethod;
					SelectedMethod = null; //to deselect AFA item 
					SelectedMethod = temp;
				}
			}
			ChangesMade = false;
		}

		/// <summary>
		/// New steps always go to the root level. Process steps are offered on instruments that
		/// support them, and treatment steps only on instruments that do not.
		/// </summary>
		private void NewStep()
		{
			ParentStepVM = MethodPseudoStepViewModel;
			NewStepViewModel newStepVM = new NewStepViewModel();
			newStepVM.IsProcessVisible = InstrumentConfiguration.Instrument.CanHaveProcessSteps();
			newStepVM.IsTreatmentVisible = !InstrumentConfiguration.Instrument.CanHaveProcessSteps();
			newStepVM.IsRepeatVisible = true;
			newStepVM.IsScanVisible = InstrumentHelpers.CanUseScanSteps();
			newStepVM.IsDelayVisible = true;
			newStepVM.IsPromptVisible = true;
			StaticDialogBoxManager.ShowDialog(newStepVM);
		}

		/// <summary>
		/// Edits happen on a copy in the dialog and are copied back only when it returns true; then
		/// the method is marked as changed.
		/// </summary>
		private void OpenMethodParameters()
		{
			var viewModel = new MethodParametersViewModel();

			viewModel.RunDegas = RunDegas;
			viewModel.CreationNotes = CreationNotes;
			viewModel.AdjustWaterDuringMethod = AdjustWaterDuringMethod;
			viewModel.MinWaterAdjustmentInterval = MinWaterAdjustmentInterval;
			viewModel.WaterAdjustmentLevelThreshold = WaterAdjustmentLevelThreshold;
			viewModel.ChangesMade = false;
			var result = StaticDialogBoxManager.ShowDialog(viewModel);

			if (result.GetValueOrDefault())
			{
				RunDegas = viewModel.RunDegas;
				CreationNotes = viewModel.CreationNotes;
				AdjustWaterDuringMethod = viewModel.AdjustWaterDuringMethod;
				MinWaterAdjustmentInterval = viewModel.MinWaterAdjustmentInterval;
				WaterAdjustmentLevelThreshold = viewModel.WaterAdjustmentLevelThreshold;
				ChangesMade = true;
			}
		}

		/// <summary>
		/// Appends to the existing root without clearing it, so callers clear StepViewModels first.
		/// </summary>
		public void PopulateStepViewModels(Method method)
		{
			// Create the pseudo step view model and populate its inner steps
			var parentViewModel = MethodPseudoStepViewModel;
			foreach (var step in method.MethodSteps)
			{
				StepViewModel stepViewModel = CreateViewModelHierarchy(step, parentViewModel);
				MethodPseudoStepViewModel.StepViewModels.Add(stepViewModel);
			}
		}

		/// <summary>
		/// Depth-first: each step gets its view model, then each inner step of a composite step is
		/// built recursively with that view model as parent and added in order.
		/// </summary>
		private StepViewModel CreateViewModelHierarchy(IStep step, CompositeStepViewModel parentViewModel)
		{
			var result = CreateViewModelFromStep(step, parentViewModel);

			if (step is CompositeStep compositeStep)
			{
				foreach (var child in compositeStep.InnerSteps)
				{
					var childStepViewModel = CreateViewModelHierarchy(child, (CompositeStepViewModel)result);
					((CompositeStepViewModel)result).StepViewModels.Add(childStepViewModel);
				}
			}

			return result;
		}

		/// <summary>
		/// Converts the given method to a collection of view models. Entries in the collection represent return values of the
		/// respective GetSteps methods result types that occur on the outermost level.
		/// </summary>
		/// <param name="method">The method to convert.</param>
		/// <returns>The collection of the outermost view models.</returns>
		public MethodPseudoStepViewModel ConvertToViewModels(Method method)
		{
			// Create the pseudo step view model and populate its inner steps
			MethodPseudoStepViewModel vm = new MethodPseudoStepViewModel(this);
			MethodPseudoStepViewModel parentViewModel = vm;
			foreach (var step in method.MethodSteps)
			{
				var stepViewModel = CreateViewModelHierarchy(step, parentViewModel);
				vm.StepViewModels.Add(stepViewModel);
			}

			return vm;
		}


        /// <summary>
        /// Builds a new Method from the current editor state on every call: root inner steps,
        /// temperatures, degas and water settings. The resume limits sit one delta inside the
        /// running range; for example, min 20, max 40 and delta 2 give 22 and 38. A failed holder
        /// lookup leaves Holder null but keeps HolderName.
        /// </summary>
        public Method ConvertToMethod()
        {
            var pStep = (MethodPseudoStep)MethodPseudoStepViewModel.ConvertToStep();

            Method method = new Method { MethodSteps = pStep.InnerSteps.ToList() };
            method.Instrument = InstrumentConfiguration.Instrument;
            method.TempSetpoint = TempSettingsViewModel.TempSetpoint.ToSingle(0f);
            method.MinRunningTemp = TempSettingsViewModel.TempMin.ToSingle(0f);
            method.MaxRunningTemp = TempSettingsViewModel.TempMax.ToSingle(0f);
            method.MinTempResumeValue = method.MinRunningTemp + InstrumentConfiguration.Method_ResumeTempDelta;
            method.MaxTempResumeValue = method.MaxRunningTemp - InstrumentConfiguration.Method_ResumeTempDelta;
            method.RunDegas = RunDegas;

            method.AdjustWaterDuringMethod = AdjustWaterDuringMethod;
            method.MinWaterAdjustmentInterval = MinWaterAdjustmentInterval;
            method.WaterAdjustmentLevelThreshold = WaterAdjustmentLevelThreshold;

            if (SelectedPlate != null && SelectedPlate.Trim() != string.Empty)
            {
                try
                {
                    method.HolderName = SelectedPlate;
                    _holderRepository.GetHolder(method.HolderName, out IHolder holder);
                    method.Holder = holder;
                }
                catch
                {
                    method.Holder = null;
                }
            }

            return method;
        }
		#region Input Grid
		private CompositeStepViewModel _parentStep;
		private bool isSelected;
		private Visibility saveAsVisibility;
		private string _selectedMethod;
		private string _creationNotes;
		private string inputMessage;
		private int selectedMethodIndex;
		private string _selectedPlate;

		/// <summary>
		/// Only instruments with multiple columns support step selection. Clicking the selected
		/// step deselects it, and any other click selects the clicked step.
		/// </summary>
		internal void Click(StepViewModel stepViewModel)
		{
			if (HasMultipleColumns)
			{
				StepViewModels.All(x => x.IsSelected = false);

				if (stepViewModel == SelectedStepViewModel)
				{
					SelectedStepViewModel = null;
				}
				else
				{
					if (SelectedStepViewModel == null)
					{
						SelectedStepViewModel = stepViewModel;
					}
					else
					{
						SelectedStepViewModel = stepViewModel;
					}
				}
			}
		}
		#endregion

		#region Drag and Drop

		/// <summary>
		/// A step cannot be dropped onto itself or a descendant. A target that accepts the source
		/// takes it as first child. A target with children that refuses it gets no drop. Otherwise
		/// the source goes after the target, or after the nearest ancestor that is its parent's
		/// last child and whose parent accepts the source.
		/// </summary>
		public DropActionTarget ComputeDropActionTarget(StepViewModel source, StepViewModel target)
		{
			if (source == target || target.HasAncestor(source))
				return DropActionTarget.None;

			if (target.CanHaveChild(source))
				return new DropActionTarget { DropAction = DropAction.Inside, TargetViewModel = target };

			if (target.HasChildren())
				return DropActionTarget.None;

			if (target.Parent.CanHaveChild(source))
			{
				return new DropActionTarget { DropAction = DropAction.After, TargetViewModel = target };
			}
			else
                while (target.Parent != null && target.Parent.IsLast(target))
                {
                    target = target.Parent;
                    if (target.Parent != null && target.Parent.CanHaveChild(source))
                    {
                        return new DropActionTarget { DropAction = DropAction.After, TargetViewModel = target };
                    }
                }
			return DropActionTarget.None;
		}

		/// <summary>
		/// Copies always change the method. A move changes nothing when the source would land where
		/// it already is. For example, in A, B, C, moving C after B finds B at index 1 and C at
		/// index 2 and returns false. Dropping after the last child counts as a change.
		/// </summary>
		public bool WillDropChangeMethod(StepViewModel source, StepViewModel target, DropAction dropAction, bool copy)
		{
			if (copy)
				return true;

			// compute whether the drop with the given parameters will result in the same method
			switch (dropAction)
			{
				case DropAction.After:
					{
						CompositeStepViewModel parent = target.Parent;
						var indexOfTarget = parent.StepViewModels.IndexOf(target);
						if (indexOfTarget == parent.StepViewModels.Count - 1)
							return true;
						var indexOfSource = parent.StepViewModels.IndexOf(source);
						return indexOfSource != indexOfTarget + 1;
					}
				case DropAction.Inside:
					{
						CompositeStepViewModel parent = (CompositeStepViewModel)target;
						return parent.StepViewModels.Count == 0 || parent.StepViewModels.First() != source;
					}
				case DropAction.First:
					return _methodPseudoStepViewModel.StepViewModels.First() != source;
				case DropAction.Last:
					return _methodPseudoStepViewModel.StepViewModels.Last() != source;
				case DropAction.Left:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Every action first inserts a copy of the source, and a move then deletes the original.
		/// Left places the copy after the source's parent within the grandparent, which lifts it
		/// one level up.
		/// </summary>
		public void Drop(StepViewModel source, StepViewModel target, DropAction dropAction, bool copy)
		{
			if (dropAction == DropAction.None)
				return;

			switch (dropAction)
			{
				case DropAction.After:
					target.Parent.CopyAfter(source, target);
					break;
				case DropAction.Inside:
					// we assume that the CanHaveChild check was successful before and that the cast is therefore valid
					((CompositeStepViewModel)target).CopyToFirstChild(source);
					break;
				case DropAction.First:
					_methodPseudoStepViewModel.CopyToFirstChild(source);
					break;
				case DropAction.Last:
					_methodPseudoStepViewModel.CopyToLastChild(source);
					break;
				case DropAction.Left:
					source.Parent.Parent.CopyAfter(source, source.Parent);
					break;
			}

			if (!copy)
			{
				source.Delete();
			}
		}

		/// <summary>
		/// Each step type maps to its view model with the given parent. An unknown step type
		/// throws, so the load fails instead of skipping the step.
		/// </summary>
		private StepViewModel CreateViewModelFromStep(IStep step, CompositeStepViewModel parent)
		{
			StepViewModel viewModel = null;
			switch (step)
			{
				case ProcessStep ps:
					viewModel = new ProcessStepViewModel(ps, parent);
					break;
				case RepeatStep rs:
					viewModel = new RepeatStepViewModel(rs, parent);
					break;
				case TreatmentStep ts:
					viewModel = new TreatmentStepViewModel(ts, parent);
					break;
				case DelayStep ds:
					viewModel = new DelayStepViewModel(ds, parent);
					break;
				case PromptStep ps:
					viewModel = new PromptStepViewModel(ps, parent);
					break;
				case ScanStep scanS:
					viewModel = new ScanStepViewModel(scanS, parent);
					break;
				default:
					throw new Exception("Unexpected type of step: We shouldn't be here!");
			}

			return viewModel;
		}

		/// <summary>
		/// Only methods whose instrument type is in the same family as the configured instrument
		/// are listed.
		/// </summary>
		public List<string> GetMethodList()
		{
			var methodInfoList = _methodAndPlateInfoCache.GetAllMethodInfo().ToList();
			return methodInfoList
				.Where(methodInfo => methodInfo.InstrumentType.IsInSameFamily(InstrumentConfiguration.Instrument))
				.Select(methodInfo => methodInfo.Name)
				.ToList();
		}

		public List<string> GetPlateList()
		{
			return _methodAndPlateInfoCache.GetAllPlateDefinitionInfo()
				.Where(plateDefinitionInfo =>InstrumentTypeHelper.IsCompatiblePlateFamily(plateDefinitionInfo.InstrumentPlateFamily))
				.Select(plateDefinitionInfo => plateDefinitionInfo.Name)
				.ToList();
		}
		#endregion

		/// <summary>
		/// Replaces the editor contents with the method while _loading holds back run-time updates.
		/// An editable holder is selected. For templates an empty holder name becomes null.
		/// Otherwise the plate is cleared, with a warning when asked. Steps are built after the
		/// temperatures, and the run time is computed once in finally.
		/// </summary>
		private void Load(Method method, bool warnAboutInvalidPlate)
		{
			if (method == null) throw new ArgumentNullException(nameof(method));

			try
			{
				_loading = true;
				_loadedMethod = method;

				var holderValidationResult = method.HolderValidationResult;
				// Method could successfully be loaded
				if (holderValidationResult.IsEditable())
				{
					// Load the method's plate iff it is loadable and editable
					// If the plate in the method is bad then do not load the Holder
					SelectedPlate = warnAboutInvalidPlate
						? _loadedMethod.HolderName
						: string.IsNullOrEmpty(_loadedMethod.HolderName)
							? null
							: _loadedMethod.HolderName;
				}
				else
				{
					SelectedPlate = null;
					if (warnAboutInvalidPlate)
					{
						WarnAboutInvalidPlate(holderValidationResult);
					}
				}
				CreationNotes = _loadedMethod.CreationNotes;
				TempSettingsViewModel.TempSetpoint = 
					TagLookup.Singleton.GetTag(TempSettingsViewModel, "TempSetpoint").FormatDecimal(
						_loadedMethod.TempSetpoint);

				// When ValidationError is set, the minimum and maximum temperature fields are left
				// blank instead of taking the method's values.
				var validationError = this.ValidationError;
				TempSettingsViewModel.TempMax = validationError
					? ""
					: TagLookup.Singleton.GetTag(TempSettingsViewModel, "TempMax")
						.FormatDecimal(_loadedMethod.MaxRunningTemp);
				TempSettingsViewModel.TempMin = validationError
					? ""
					: TagLookup.Singleton.GetTag(TempSettingsViewModel, "TempMin")
						.FormatDecimal(_loadedMethod.MinRunningTemp);

				// Create the StepViewModel structure by walking the structure of the method
				PopulateStepViewModels(_loadedMethod);

				// Draws every sample of the loaded method, since no step is selected after a load.
				ShowSamplesForProcessAndScanStepsInMethod();
				RunDegas = _loadedMethod.RunDegas;
				AdjustWaterDuringMethod = _loadedMethod.AdjustWaterDuringMethod;
				MinWaterAdjustmentInterval = _loadedMethod.MinWaterAdjustmentInterval;
				WaterAdjustmentLevelThreshold = _loadedMethod.WaterAdjustmentLevelThreshold;
				MethodName = _loadedMethod.Name;
			}
			finally
			{
				_loading = false;
				UpdateTreatmentTime();
			}
		}

		/// <summary>
		/// Lists each bad parameter with its keyboard prompt and current value. This is done only
		/// when the result is BadPlateParameters and the method's plate holds a List&lt;BadParameter&gt;
		/// of errors.
		/// </summary>
		private void WarnAboutInvalidPlate(MethodValidationResult validationResult)
		{
			var str = new StringBuilder();
			str.AppendLine(validationResult.ToDescription());
			str.AppendLine();
			str.AppendLine("Plate: " + _loadedMethod.HolderName);
			var plateLoadedFromMethod = (Plate)_loadedMethod.Holder;
			if(validationResult == MethodValidationResult.BadPlateParameters && plateLoadedFromMethod != null && plateLoadedFromMethod.ValidationErrors != null)
			{
				//automatically created plate that has bad parameters probably due to temperature change. show that parameter
				var errors = plateLoadedFromMethod.ValidationErrors as List<BadParameter>;
				if( errors != null && errors.Any())
				{
					str.AppendLine();
					str.AppendLine("Invalid Parameters: ");
					foreach ( var error in errors )
					{
						//find the keyboard entry for the key and show the name and value in the error message
						var tagInfo = TagLookup.Singleton.GetTag(error.TagName);
						var prompt = TagLookup.Singleton.GetKeyboardPrompt(tagInfo, null, null);
						str.AppendLine($"-- {prompt} - Current Value: {error.Value}");
					} 
				}
			}
			str.AppendLine();
			str.AppendLine("Please select another plate");
			var message = str.ToString();
			_logger.Warn(message);
			StaticDialogBoxManager.ShowMessage(message, "Invalid Plate", MessageBoxButton.OK,
				MessageBoxImage.Warning, 0, MessageBoxResult.OK);
		}

		/// <summary>
		/// A single logger is shared by all instances.
		/// </summary>
		private static readonly ILogger _logger = LoggerManager.GetLogger();
        
	}
}
