/*
 * Backs the RFID tab of the manual field-service screen: a terminal of the replies of the
 * instrument's RFID reader (connection test, controller reset, controller information and
 * configuration, tag ID and data, bit converter reset) and a tag scan at the RFID position.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ManFieldRFIDViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private IRFIDComm _rfidComm;
        private IInstrument _instrument;

        public ManFieldRFIDViewModel(IRFIDComm rfidComm, IInstrument instrument)
        {
            _rfidComm = rfidComm;
            _instrument = instrument;

            TestConnectionCommand = Command(UICommand.ManField_TestRFIDConnection, async () => Show("Connected: " + await _rfidComm.Reconnect()));
            ResetControllerCommand = Command(UICommand.ManField_ResetRFIDController, () => Show("Controller reset: " + _rfidComm.TryResetController()));
            ReadControllerInfoCommand = Command(UICommand.ManField_ReadControllerInfo, () => Show(_rfidComm.TryReadControllerInfo(out var info) ? info.ToString() : "Controller information could not be read"));
            ReadControllerConfigCommand = Command(UICommand.ManField_ReadControllerConfig, () => Show(_rfidComm.TryReadControllerConfig(out var config) ? config : "Controller configuration could not be read"));
            ReadTagIDCommand = Command(UICommand.ManField_ReadTagID, () => Show(_rfidComm.TryReadTagID(out var id) ? "Tag ID: " + id : "Tag ID could not be read"));
            ReadTagDataCommand = Command(UICommand.ManField_ReadTagData, () => Show(_rfidComm.TryReadTagData(out var data) ? "Tag data: " + data : "Tag data could not be read"));
            ResetBitConverterCommand = Command(UICommand.ManField_ResetBitConverter, () => { _rfidComm.ResetBitConverterBox(); Show("Bit converter reset"); });
            ScanTagCommand = Command(UICommand.ManField_ScanRFIDTag, ScanTag);
            ClearTerminalCommand = new DelegateCommand(() => { UILogger.LogCommand(UICommand.ManField_ClearRFID_Terminal); TerminalLines.Clear(); });
        }

        public ObservableCollection<string> TerminalLines { get; } = new ObservableCollection<string>();

        public DelegateCommand TestConnectionCommand { get; private set; }
        public DelegateCommand ResetControllerCommand { get; private set; }
        public DelegateCommand ReadControllerInfoCommand { get; private set; }
        public DelegateCommand ReadControllerConfigCommand { get; private set; }
        public DelegateCommand ReadTagIDCommand { get; private set; }
        public DelegateCommand ReadTagDataCommand { get; private set; }
        public DelegateCommand ResetBitConverterCommand { get; private set; }
        public DelegateCommand ScanTagCommand { get; private set; }
        public DelegateCommand ClearTerminalCommand { get; private set; }

        public bool ActiveControl { get; set; }

        public string ConnectingTo => _rfidComm.ConnectingTo;
        public bool ScannerConnected => _rfidComm.ScannerConnected;

        public void ActivateTab()
        {
            ActiveControl = true;
            UpdateTabUI();
        }

        public void DeactivateTab()
        {
            ActiveControl = false;
        }

        public void UpdateTabUI()
        {
            RaisePropertyChanged(nameof(ConnectingTo));
            RaisePropertyChanged(nameof(ScannerConnected));
        }

        private void ScanTag()
        {
            IRFIDScanResult result = _instrument.ScanRFIDTag();
            Show($"Scan {result.Outcome}: {result.Message}");
        }

        /// <summary>
        /// Logs the command and runs the reader call off the UI thread, since the reader may take
        /// seconds to answer.
        /// </summary>
        private DelegateCommand Command(UICommand command, Func<Task> action) =>
            new DelegateCommand(() =>
            {
                UILogger.LogCommand(command);
                Task.Run(() => ExceptionHandler.ExecuteLogAndDisplayException(() => action().Wait(), _logger));
            });

        private DelegateCommand Command(UICommand command, Action action) => Command(command, () => { action(); return Task.CompletedTask; });

        private void Show(string line)
        {
            UIHelpers.InvokeAsync(() =>
            {
                TerminalLines.Add($"{DateTime.Now:HH:mm:ss} {line}");
                UpdateTabUI();
            });
        }
    }
}
