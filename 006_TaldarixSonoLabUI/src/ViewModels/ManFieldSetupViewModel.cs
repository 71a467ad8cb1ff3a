/*
 * Backs the Setup tab of the manual field-service screen: the instrument's model and serial
 * numbers as the instrument reports them, and the board settings kept beside them. Saving writes
 * the edited values into the board settings file, which clears a board-settings mismatch so that
 * SonoLab can run again. The values are re-read each time the tab is shown.
 */
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ManFieldSetupViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private IInstrument _instrument;
        private IInstrumentStatus _instrumentStatus;
        private IBoardSettingsValidation _boardSettings;

        private string _instrumentModel;
        private string _instrumentSerialNumber;
        private string _controllerSerialNumber;
        private string _transducerSerialNumber;

        public ManFieldSetupViewModel(IInstrument instrument, IInstrumentStatus instrumentStatus, IBoardSettingsValidation boardSettings)
        {
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;
            _boardSettings = boardSettings;

            SaveInstrumentDataCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(SaveInstrumentData, CanSaveInstrumentData, _logger, false);
            RefreshCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Refresh, _logger);
        }

        public DelegateCommand SaveInstrumentDataCommand { get; private set; }
        public DelegateCommand RefreshCommand { get; private set; }

        public bool ActiveControl { get; set; }

        public bool BoardSettingsMismatch => _instrumentStatus.BoardSettingsMismatch;

        public string InstrumentModel
        {
            get => _instrumentModel;
            set { if (SetProperty(ref _instrumentModel, value)) UpdateUI(); }
        }

        public string InstrumentSerialNumber
        {
            get => _instrumentSerialNumber;
            set { if (SetProperty(ref _instrumentSerialNumber, value)) UpdateUI(); }
        }

        public string ControllerSerialNumber
        {
            get => _controllerSerialNumber;
            set { if (SetProperty(ref _controllerSerialNumber, value)) UpdateUI(); }
        }

        public string TransducerSerialNumber
        {
            get => _transducerSerialNumber;
            set { if (SetProperty(ref _transducerSerialNumber, value)) UpdateUI(); }
        }

        public string ControllerFirmwareVersion => _instrument.ControllerFirmwareVersion;
        public string PowerBoardFirmwareVersion => _instrument.PowerBoardFirmwareVersion;

        public void ActivateTab()
        {
            ActiveControl = true;
            Refresh();
        }

        public void DeactivateTab()
        {
            ActiveControl = false;
        }

        private void Refresh()
        {
            InstrumentModel = _instrument.InstrumentModel;
            InstrumentSerialNumber = _instrument.InstrumentSerialNumber;
            ControllerSerialNumber = _instrument.ControllerSerialNumber;
            TransducerSerialNumber = _instrument.TransducerSerialNumber;
            RaisePropertyChanged(nameof(ControllerFirmwareVersion));
            RaisePropertyChanged(nameof(PowerBoardFirmwareVersion));
            RaisePropertyChanged(nameof(BoardSettingsMismatch));
        }

        private bool CanSaveInstrumentData() => _boardSettings.ValidSerialNumber(InstrumentSerialNumber ?? string.Empty);

        private void SaveInstrumentData()
        {
            UILogger.LogCommand(UICommand.ManField_SaveInstrumentData);
            _instrument.InstrumentModel = InstrumentModel;
            _instrument.InstrumentSerialNumber = InstrumentSerialNumber;
            _instrument.ControllerSerialNumber = ControllerSerialNumber;
            _instrument.TransducerSerialNumber = TransducerSerialNumber;
            _boardSettings.SaveBoardSettingsToFile();
            _boardSettings.ClearBoardSettingFailures();
            _instrumentStatus.BoardSettingsMismatch = false;
            RaisePropertyChanged(nameof(BoardSettingsMismatch));
            StaticDialogBoxManager.ShowMessage("Board settings saved.");
        }

        protected override void UpdateUI()
        {
            SaveInstrumentDataCommand?.RaiseCanExecuteChanged();
        }
    }
}
