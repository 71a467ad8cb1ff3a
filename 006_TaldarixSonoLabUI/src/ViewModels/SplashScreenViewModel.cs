/*
 * Backs the startup splash screen, which shows the product name and the startup progress messages
 * published through the event aggregator. Three events drive it. A new startup message replaces
 * Message, a retried acoustic connection enables the emulation-mode button, and a configuration
 * change enables that button only when emulation mode is not set in the user configuration. The
 * emulation command cancels the application's initialization token, and the shutdown command logs
 * the action and then ends the whole WPF application.
 */
using System;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class SplashScreenViewModel : DialogViewModelBase
    {

        ISonoLabApplication _sonoLabApplication;
        static readonly Common.Interfaces.ILogger _logger = LoggerManager.GetLogger();

        public DelegateCommand EnterEmulationModeCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }
        public DelegateCommand ShutdownCommand { get; private set; }

        private string _enterEmulationModeText = "Use Emulation Mode";
        public string EnterEmulationModeText
        {
            get { return _enterEmulationModeText; }
            set { SetProperty(ref _enterEmulationModeText, value); }
        }

        private bool _isUseEmulationModeEnabled = false;
        public bool IsUseEmulationModeEnabled
        {
            get { return _isUseEmulationModeEnabled; }
            set { SetProperty(ref _isUseEmulationModeEnabled, value); }
        }

        private string _productName;
        public string ProductName
        {
            get { return _productName; }
            set { SetProperty(ref _productName, value); }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }


        public SplashScreenViewModel(ISonoLabApplication sonoLabApplication)
        {
            this._sonoLabApplication = sonoLabApplication;

            this.ProductName = Standards.Instance.ApplicationVersion ?? "";

            this.Message = "";
            this.IsUseEmulationModeEnabled = false;

            this.EnterEmulationModeCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Exec_EnterEmulationModeCommand, _logger);
            // Close only requests that the dialog close; it neither cancels initialization nor
            // shuts the application down.
            this.CloseCommand = DelegateCommandHelper.CreateWithLogAndDisplayException( delegate() { this.RequestClose(); }, _logger);
            this.ShutdownCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Shutdown, _logger);

            // _eventAggregator comes from the base class, whose constructor has already run by the
            // time these subscriptions are made.
            this._eventAggregator.GetEvent<RetryingAcousticConnection>().Subscribe(HandleRetryingAcousticConnection);
            this._eventAggregator.GetEvent<StartupMessageChanged>().Subscribe(HandleStartupMessageChanged);
            this._eventAggregator.GetEvent<ConfigurationChanged>().Subscribe(HandleConfigurationChanged);
        }

        private void HandleConfigurationChanged()
        {
            //In EM the EM can use emulation mode, but only make sure the button is not visible in if the user or config are 
            //in EM mode.
            this.IsUseEmulationModeEnabled = !InstrumentConfiguration.User_EmulationMode;  
        }
        private void HandleStartupMessageChanged(string message)
        {
            this.Message = message;
        }


        private void HandleRetryingAcousticConnection()
        {
            this.IsUseEmulationModeEnabled = true;
        }

        private void Exec_EnterEmulationModeCommand()
        {
            // A source already cancelled by an earlier press is disposed and replaced, so Cancel
            // below always acts on a source that was not yet cancelled; tokens taken from the old
            // source are not affected by this second cancel.
            if (_sonoLabApplication.CancellationInitialization.IsCancellationRequested)
            {
                _sonoLabApplication.CancellationInitialization.Dispose();
                _sonoLabApplication.CancellationInitialization = new System.Threading.CancellationTokenSource();
            }

            _sonoLabApplication.CancellationInitialization.Cancel();
        }

        private void Shutdown()
        {
            // Logged first because Shutdown ends the application.
            UILogger.LogCommand(UICommand.ExitFromSplashScreen);
            System.Windows.Application.Current.Shutdown();
        }

    }
}
