/*
 * Backs the Handheld RFID tab of the manual field-service screen: finds the handheld reader on a
 * serial port (or any port when none is given), captures or releases it, and scans a tag with it,
 * each result added to the tab's message list.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ManFieldHandheldRFIDViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private IHandheldRFIDManager _handheldRFIDManager;
        private string _port = string.Empty;

        public ManFieldHandheldRFIDViewModel(IHandheldRFIDManager handheldRFIDManager)
        {
            _handheldRFIDManager = handheldRFIDManager;

            TestConnectionCommand = new DelegateCommand(() => Run(UICommand.ManField_TestHandheldRFIDConnection, TestConnection));
            ToggleCaptureCommand = new DelegateCommand(() => Run(UICommand.ManField_ToggleHandheldRFIDAutoPolling, ToggleCapture));
            ScanTagCommand = new DelegateCommand(() => Run(UICommand.ManField_ScanTagFromHandheldRFID, ScanTag));
            ClearMessagesCommand = new DelegateCommand(() => Messages.Clear());
        }

        public ObservableCollection<string> Messages { get; } = new ObservableCollection<string>();

        public DelegateCommand TestConnectionCommand { get; private set; }
        public DelegateCommand ToggleCaptureCommand { get; private set; }
        public DelegateCommand ScanTagCommand { get; private set; }
        public DelegateCommand ClearMessagesCommand { get; private set; }

        public bool ActiveControl { get; set; }

        /// <summary>
        /// The serial port to test, e.g. "COM3"; empty tests every port.
        /// </summary>
        public string Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        public bool IsConnected => _handheldRFIDManager.HandheldRFID_Connected;
        public bool IsCaptured => _handheldRFIDManager.HandheldRFID_Captured;

        public void ActivateTab()
        {
            ActiveControl = true;
            Refresh();
        }

        public void DeactivateTab()
        {
            ActiveControl = false;
        }

        private async Task TestConnection()
        {
            IHandheldDiscoveryResult result = await _handheldRFIDManager.TestForHandheld(Port ?? string.Empty);
            Show($"Discovery {result.Outcome} on {result.TestedCommPort}");
        }

        private async Task ToggleCapture()
        {
            CaptureReleaseOutcome outcome = await _handheldRFIDManager.ToggleHandheldRFIDCapture(!IsCaptured);
            Show("Capture/release: " + outcome);
        }

        private async Task ScanTag()
        {
            using (var cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                IRFIDScanResult result = await _handheldRFIDManager.ScanTag(cancellation.Token, HolderPosition.None);
                Show($"Scan {result.Outcome}: {result.Message}");
            }
        }

        private void Run(UICommand command, Func<Task> action)
        {
            UILogger.LogCommand(command);
            Task.Run(() => ExceptionHandler.ExecuteLogAndDisplayException(() => action().Wait(), _logger));
        }

        private void Show(string line)
        {
            UIHelpers.InvokeAsync(() =>
            {
                Messages.Add($"{DateTime.Now:HH:mm:ss} {line}");
                Refresh();
            });
        }

        private void Refresh()
        {
            RaisePropertyChanged(nameof(IsConnected));
            RaisePropertyChanged(nameof(IsCaptured));
        }
    }
}
