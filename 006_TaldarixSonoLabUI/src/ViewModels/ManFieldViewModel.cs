/*
 * Holds the child view models for each tab of the manual field-service screen and decides which
 * tabs are shown. At construction it sets tab visibility as if a valid instrument were connected,
 * then updates it from published events: invalid-instrument, handheld-reader support and
 * method-state changes. The idle flag comes from method-state events and gates both print
 * commands. Printing lays out a view's grid at the page's printable size and sends it to the
 * printer. The script editor's address and port are copied from the instrument status at startup
 * and again whenever either one changes.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.Scripting.UI;
using Taldarix.SonoLab.UI.Views;
using Prism.Commands;
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ManFieldViewModel : ViewModelBase
    {

        public DelegateCommand PrintSetupTabCommand { get; private set; }
        public DelegateCommand PrintMotionTabCommand { get; private set; }

        private ManFieldSetupViewModel _manFieldSetupVM;
        private ManFieldMotionViewModel _manFieldMotionVM;
        private ManFieldWaterViewModel _manFieldControlVM;
        private ManFieldRFIDViewModel _manFieldRFIDVM;
        private ManFieldHandheldRFIDViewModel _manFieldHandheldRFIDVM;
        private ManFieldMotorsViewModel _manFieldMotorsVM;
        private ManFieldDownholderViewModel _manFieldDownholderVM;
        private IHandheldRFIDManager _handheldRFIDManager;
        private ManFieldServiceViewModel _manFieldServiceVM;
        private ManFieldInstrumentHistoryViewModel _manFieldInstrumentHistoryVM;
        private IInstrument _instrument;
        /// <summary>
        /// Starts true in the constructor and is set to false while a method is executing; both
        /// print commands read it as their can-execute condition.
        /// </summary>
        private bool _isInstrumentIdle;
        private IInstrumentStatus _instrumentStatus;

        /// <summary>
        /// Zero selects the first tab, which is the fallback when the handheld tab disappears while
        /// it is shown.
        /// </summary>
        private int selectedTabIndex = 0;

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set { SetProperty(ref selectedTabIndex, value); }
        }

        private bool _isMotionTabVisible;
        public bool IsMotionTabVisible
        {
            get => _isMotionTabVisible;
            set => SetProperty(ref _isMotionTabVisible, value);
        }

        private bool _isRFIDTabVisible;
        public bool IsRFIDTabVisible
        {
            get => _isRFIDTabVisible;
            set => SetProperty(ref _isRFIDTabVisible, value);
        }

        private bool _isMotorsTabVisible;
        public bool IsMotorsTabVisible
        {
            get => _isMotorsTabVisible;
            set => SetProperty(ref _isMotorsTabVisible, value);
        }

        private bool _isWaterTabVisible;
        public bool IsWaterTabVisible
        {
            get => _isWaterTabVisible;
            set => SetProperty(ref _isWaterTabVisible, value);
        }

        /// <summary>
        /// Takes the standalone configuration value even before the constructor runs; the
        /// constructor then assigns the same value again through the valid-instrument branch.
        /// </summary>
        private bool _isScriptingTabVisible = InstrumentConfiguration.Taldarix_ManField_Standalone;
        public bool IsScriptingTabVisible
        {
            get => _isScriptingTabVisible;
            set
            {
                SetProperty(ref _isScriptingTabVisible, value);
            }
        }

        private bool _isDownholderTabVisible;
        public bool IsDownholderTabVisible
        {
            get => _isDownholderTabVisible;
            set => SetProperty(ref _isDownholderTabVisible, value);
        }

        private bool _isHandheldTabVisible;
        public bool IsHandheldTabVisible
        {
            get => _isHandheldTabVisible;
            set => SetProperty(ref _isHandheldTabVisible, value);
        }

        private bool _isServiceTabVisible;
        public bool IsServiceTabVisible
        {
            get => _isServiceTabVisible;
            set => SetProperty(ref _isServiceTabVisible, value);
        }

        private bool _isInstrumentHistoryTabVisible;
        public bool IsInstrumentHistoryTabVisible
        {
            get => _isInstrumentHistoryTabVisible;
            set => SetProperty(ref _isInstrumentHistoryTabVisible, value);
        }

        public ManFieldViewModel(
            ManFieldSetupViewModel manFieldSetupVM,
            ManFieldMotionViewModel manFieldMotionVM,
            ManFieldWaterViewModel manFieldControlVM,
            ManFieldRFIDViewModel manFieldRFIDVM,
            ManFieldMotorsViewModel manFieldMotorsVM,
            ManFieldDownholderViewModel downholderVM,
            ManFieldHandheldRFIDViewModel handheldRFIDVM,
            IHandheldRFIDManager handheldRFIDManager,
            ManFieldServiceViewModel manFieldServiceVM,
            ManFieldInstrumentHistoryViewModel instrumentHistoryVM,
            ScriptEditorViewModel scriptEditorVM,
            IInstrumentStatus instrumentStatus,
            IInstrument instrument)
        {
            _manFieldSetupVM = manFieldSetupVM;
            _manFieldMotionVM = manFieldMotionVM;
            _manFieldControlVM = manFieldControlVM;
            _manFieldRFIDVM = manFieldRFIDVM;
            _manFieldHandheldRFIDVM = handheldRFIDVM;
            _manFieldMotorsVM = manFieldMotorsVM;
            _manFieldDownholderVM = downholderVM;
            _handheldRFIDManager = handheldRFIDManager;
            _instrumentStatus = instrumentStatus;
            ManFieldServiceVM = manFieldServiceVM;
            ManFieldInstrumentHistoryVM = instrumentHistoryVM;
            ScriptEditorVM = scriptEditorVM;
            _instrument = instrument;

            // Passing false applies the capability-based visibility from configuration, so tabs
            // are correct before any ConnectedToInvalidInstrument event is published.
            HandleConnectedToInvalidInstrument(false);
            // Assigned to the field rather than the property, so no change notification is raised;
            // nothing is bound yet during construction.
            _isInstrumentIdle = true;

            // Both print commands share one can-execute check, so both are enabled or disabled
            // together by the idle state.
            PrintSetupTabCommand = new DelegateCommand(PrintSetupTab, CanPrintTabCommand);
            PrintMotionTabCommand = new DelegateCommand(PrintMotionTab, CanPrintTabCommand);
            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChange);
            _eventAggregator.GetEvent<HandheldRFIDIsSupportedChanged>().Subscribe(HandleHandheldRFIDIsSupportedChanged);
            _eventAggregator.GetEvent<ConnectedToInvalidInstrument>().Subscribe(HandleConnectedToInvalidInstrument);

            EnsureScriptUsesAPIServerIPAddress();
        }

        private void EnsureScriptUsesAPIServerIPAddress()
        {
            // The event payloads are discarded; the handler re-reads both values from the
            // instrument status, so an IP change and a port change lead to the same full refresh.
            _eventAggregator.GetEvent<RemoteApiIPChanged>().Subscribe(_ => HandleRemoteApiIPOrPortChanged());
            _eventAggregator.GetEvent<RemoteApiPortChanged>().Subscribe(_ => HandleRemoteApiIPOrPortChanged());
            // Initial sync, so the editor has an address and port before either change event
            // fires.
            HandleRemoteApiIPOrPortChanged();
        }

        private void HandleRemoteApiIPOrPortChanged()
        {
            ScriptEditorVM.IPAddress = _instrumentStatus.RemoteApiIPAddress;
            ScriptEditorVM.Port = _instrumentStatus.RemoteApiPortNumber;
        }

        /// <summary>
        /// True hides every optional tab, including service and history. False derives each flag
        /// from configuration or live hardware. For example, an instrument without motion support
        /// gets both Motion and Motors hidden, because both flags come from SupportsMotion.
        /// </summary>
        private void HandleConnectedToInvalidInstrument(bool invalidInstrument)
        {
            if (invalidInstrument)
            {
                IsMotionTabVisible = false;
                IsRFIDTabVisible = false;
                IsMotorsTabVisible = false;
                IsWaterTabVisible = false;
                IsScriptingTabVisible = false;
                IsHandheldTabVisible = false;
                IsDownholderTabVisible = false;
                IsServiceTabVisible = false;
                IsInstrumentHistoryTabVisible = false;
            }
            else
            {
                IsMotionTabVisible = InstrumentConfiguration.Instrument.SupportsMotion();
                IsRFIDTabVisible = InstrumentConfiguration.Instrument.IsInternalRFIDSupported();
                IsMotorsTabVisible = InstrumentConfiguration.Instrument.SupportsMotion();
                IsWaterTabVisible = InstrumentConfiguration.Instrument.ControlsWaterFlowAndTemperature();
                IsScriptingTabVisible = InstrumentConfiguration.Taldarix_ManField_Standalone;
                IsHandheldTabVisible = _handheldRFIDManager.IsSupported;
                // The downholder tab needs both the configuration flag and the instrument
                // reporting the downholder as present; either one false hides it.
                IsDownholderTabVisible = InstrumentConfiguration.Downholder_IsSupported && _instrument.DownholderIsPresent;
                IsServiceTabVisible = true;
                IsInstrumentHistoryTabVisible = true;
            }
        }

        /// <summary>
        /// Runs when handheld reader support changes, possibly while the tab is shown.
        /// </summary>
        private void HandleHandheldRFIDIsSupportedChanged(bool handheldRFIDIsSupported)
        {
            // The selection is moved to index 0 before the tab is hidden, so the selection never
            // stays on a tab that is being removed. If the tab was already hidden, or support
            // stays on, the selection is left unchanged.
            if (IsHandheldTabVisible && !handheldRFIDIsSupported)
            {
                SelectedTabIndex = 0;
            }
            IsHandheldTabVisible = handheldRFIDIsSupported;
        }

        public ManFieldSetupViewModel ManFieldSetupVM
        {
            get { return _manFieldSetupVM; }
            set { SetProperty(ref _manFieldSetupVM, value); }
        }

        public ManFieldMotionViewModel ManFieldMotionVM
        {
            get { return _manFieldMotionVM; }
            set { SetProperty(ref _manFieldMotionVM, value); }
        }

        /// <summary>
        /// This property reads and writes the field named _manFieldControlVM.
        /// </summary>
        public ManFieldWaterViewModel ManFieldWaterVM
        {
            get { return _manFieldControlVM; }
            set { SetProperty(ref _manFieldControlVM, value); }
        }

        public ManFieldRFIDViewModel ManFieldRFIDVM
        {
            get { return _manFieldRFIDVM; }
            set { SetProperty(ref _manFieldRFIDVM, value); }
        }

        public ManFieldHandheldRFIDViewModel ManFieldHandheldRFIDVM
        {
            get { return _manFieldHandheldRFIDVM; }
            set { SetProperty(ref _manFieldHandheldRFIDVM, value); }
        }

        public ManFieldMotorsViewModel ManFieldMotorsVM
        {
            get { return _manFieldMotorsVM; }
            set { SetProperty(ref _manFieldMotorsVM, value); }
        }

        public ManFieldDownholderViewModel ManFieldDownholderVM
        {
            get => _manFieldDownholderVM;
            set => SetProperty(ref _manFieldDownholderVM, value);
        }

        public ManFieldServiceViewModel ManFieldServiceVM
        {
            get => _manFieldServiceVM;
            set => SetProperty(ref _manFieldServiceVM, value);
        }

        public ManFieldInstrumentHistoryViewModel ManFieldInstrumentHistoryVM
        {
            get => _manFieldInstrumentHistoryVM;
            set => SetProperty(ref _manFieldInstrumentHistoryVM, value);
        }

        private ScriptEditorViewModel _scriptEditorVM;
        public ScriptEditorViewModel ScriptEditorVM
        {
            get => _scriptEditorVM;
            // The setter assigns the field directly with no change notification; in this class the
            // property is only assigned in the constructor.
            set => _scriptEditorVM = value;
        }

        public bool IsInstrumentIdle 
        {
            get
            {
                return _isInstrumentIdle;
            }
            set
            {
                SetProperty(ref _isInstrumentIdle, value);
                PrintSetupTabCommand.RaiseCanExecuteChanged();
                PrintMotionTabCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// These public fields must be assigned from outside before the print commands run, because
        /// PrintSetupTab and PrintMotionTab dereference them without checking.
        /// </summary>
        public ManFieldSetupView setupView;
        public ManFieldMotionView motionView;

        private void PrintSetupTab()
        {
            PrintScreen(setupView.MainSetupGrid, "Setup");
        }

        private void PrintMotionTab()
        {
            PrintScreen(motionView.MainMotionGrid, "Motion");
        }

        /// <summary>
        /// Does nothing if the user cancels the dialog. Otherwise it logs the print, sets landscape
        /// orientation, lays out the grid and prints it. tabName is used both in the job
        /// description (for example "Setup Parameters") and in the confirmation message.
        /// </summary>
        private void PrintScreen(Grid mainGrid, string tabName)
        {
            PrintDialog printDialog = new PrintDialog();

            if (printDialog.ShowDialog() == true)
            {
                // Logged only after the user confirms the dialog, so a cancelled print leaves no
                // command entry.
                UILogger.LogCommand(UICommand.Print);
                // Orientation is set on the ticket after the dialog closes, so it overrides
                // whatever orientation the user chose.
                printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;

                // Alias only; the grid being measured and printed is the live one from the view,
                // not a copy.
                Grid grid = mainGrid;
                // Measuring against the printable area bounds the desired size by the page.
                // Arranging at (5, 5) with that size places the visual a small fixed offset from
                // the page corner.
                grid.Measure(new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight));
                grid.Arrange(new Rect(new Point(5, 5), grid.DesiredSize));
                printDialog.PrintVisual(grid, tabName + " Parameters");

                StaticDialogBoxManager.ShowMessage(tabName + " screen sent to printer.");
            }
        }

        /// <summary>
        /// The event payload only supplies whether a method is executing. The update is queued
        /// through UIHelpers.InvokeAsync rather than applied inline in the publisher's call. For
        /// example, when a method starts, IsExecuting is true and IsInstrumentIdle becomes false.
        /// </summary>
        private void HandleMethodStateChange(MethodState state)
        {
            UIHelpers.InvokeAsync(() =>
            {
                IsInstrumentIdle = !state.IsExecuting();
            });
        }

        /// <summary>
        /// Printing is allowed only while no method is executing, as reported by the latest
        /// MethodStateChanged event.
        /// </summary>
        private bool CanPrintTabCommand()
        {
            return IsInstrumentIdle;
        }
    }
}
