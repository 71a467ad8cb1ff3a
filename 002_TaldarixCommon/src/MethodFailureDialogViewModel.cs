/*
 * Backs a dialog that reports a failed method. The constructor copies the failure fields into
 * bindable properties and keeps the report file path privately. OK closes the dialog as a cancel
 * and leaves DialogResult null, while Show Details opens the report file in Notepad and then
 * closes. Both commands are built through DelegateCommandHelper with this class's logger.
 */
using Prism.Commands;
using System.Diagnostics;

namespace Taldarix.Common
{
    public class MethodFailureDialogViewModel : DialogViewModelBase
    {
        string _methodFailureReportFileName;

        string _failingMethod;
        public string FailingMethod
        {
            get { return _failingMethod; }
            set { this.SetProperty(ref _failingMethod, value); }
        }

        string _failureType;
        public string FailureType
        {
            get { return _failureType; }
            set { this.SetProperty(ref _failureType, value); }
        }

        string _failureDetails;
        public string FailureDetails
        {
            get { return _failureDetails; }
            set { this.SetProperty(ref _failureDetails, value); }
        }

        string _errorCode;
        public string ErrorCode
        {
            get { return _errorCode; }
            set { this.SetProperty(ref _errorCode, value); }
        }

        string _timeStamp;
        public string TimeStamp
        {
            get { return _timeStamp; }
            set { this.SetProperty(ref _timeStamp, value); }
        }
        /// <summary>
        /// Read-only and computed on each get; gives an empty string when Standards reports no full
        /// application version.
        /// </summary>
        public string DebugInfo
        {
            get { return Standards.Instance.ApplicationVersionFull ?? ""; }
        }

        public DelegateCommand OKCommand { get; }
        public DelegateCommand ShowDetailsCommand { get; }


        private Interfaces.ILogger _logger = LoggerManager.GetLogger();

        public MethodFailureDialogViewModel(string failingMethod, string failureType,
            string failureDetails, string errorCode, string timeStamp,
            string methodFailureReportFileName)
        {
            FailingMethod = failingMethod;
            FailureType = failureType;
            FailureDetails = failureDetails;
            ErrorCode = errorCode;
            TimeStamp = timeStamp;
            _methodFailureReportFileName = methodFailureReportFileName;

            // Cancel, inherited from DialogViewModelBase, sets DialogResult to null and raises
            // CloseRequested, so pressing OK never yields a true result.
            OKCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Cancel, _logger);
            ShowDetailsCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(ShowDetails, _logger);
        }

        private void ShowDetails()
        {
            string command = "notepad.exe";
            // Process.Start throws if Notepad cannot be started; the dialog then stays open
            // because RequestClose is not reached.
            Process.Start(command, _methodFailureReportFileName);
            RequestClose();
        }
    }
}
