/*
 * Edits the IP address used by the remote API, and the port as well outside the cluster manager.
 * The constructor snapshots the current values: from discovery on the cluster manager, from
 * instrument status otherwise. Save stays disabled until a field differs from that snapshot and
 * there are no validation errors. On the cluster manager, Save writes only the IP to the config
 * file, updates InstrumentConfiguration and publishes RemoteApiIPChanged. Elsewhere it refuses
 * while a client is connected; otherwise it updates instrument status and the config file and
 * restarts the API server on the new address.
 */
using Taldarix.Common;
using Events = Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Helpers;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Windows;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class EditAPIIPAddressViewModel : DialogViewModelBase
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Snapshot of the values last loaded or saved; CanSave compares the edited properties
        /// against these.
        /// </summary>
        private string _currentIPAddress;
        private string _currentPortNumber;
        private IInstrumentStatus _instrumentStatus;
        private IRemoteApi _remoteApi;

        private List<string> _ipAddresses;
        /// <summary>
        /// Addresses of the local network adapters, read once in the constructor.
        /// </summary>
        public List<string> IPAddresses
        {
            get { return _ipAddresses; }
            private set { SetProperty(ref _ipAddresses, value); }
        }

        private string _ipAddress;
        public string IPAddress
        {
            get { return _ipAddress; }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    value = value.TrimIfNotNull();
                    SetProperty(ref _ipAddress, value);
                    SaveCommand.RaiseCanExecuteChanged();
                }, _logger);
            }
        }

        public bool CanEditAPIPort
        {
            // False on the cluster manager, whose Save path stores only the IP address.
            get { return InstrumentConfiguration.ApplicationType.IsNotClusterManager(); }
        }

        private string _portNumber;
        [Parameter("API.PortNumber")]
        public string PortNumber
        {
            get { return _portNumber; }
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    value = value.TrimIfNotNull();
                    // Validation and the CanExecute refresh run only when the trimmed value
                    // actually changes.
                    if (SetProperty(ref _portNumber, value))
                    {
                        ValidateParameter(value);
                        SaveCommand.RaiseCanExecuteChanged();
                    }
                }, _logger);
            }
        }

        public DelegateCommand SaveCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public EditAPIIPAddressViewModel(IInstrumentStatus instrumentStatus, IRemoteApi remoteApi)
        {
            _instrumentStatus = instrumentStatus;
            _remoteApi = remoteApi;
            // Commands are created before IPAddress and PortNumber are assigned below, because
            // both setters call SaveCommand.RaiseCanExecuteChanged.
            SaveCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Save, CanSave, _logger);
            CancelCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Cancel, _logger);
            IPAddresses = NetworkHelpers.GetAdaptersIp();

            if (InstrumentConfiguration.ApplicationType.IsClusterManager())
            {
                // The cluster manager reads no port here, so _currentPortNumber stays null and
                // PortNumber starts null.
                _currentIPAddress = _remoteApi.DiscoverRemoteAPI_IPAddress();
            }
            else
            {
                _currentIPAddress = _instrumentStatus.RemoteApiIPAddress;
                _currentPortNumber = _instrumentStatus.RemoteApiPortNumber.ToString();
            }

            // Assigning through the setters trims the values; unless trimming changed them, they
            // then match the snapshot, so Save starts disabled.
            IPAddress = _currentIPAddress;
            PortNumber = _currentPortNumber;
        }

        private bool CanSave()
        {
            // True when either field differs and there are no errors; for example, snapshot port
            // "5000" with PortNumber "5001" enables Save, while retyping "5000" disables it again.
            return (IPAddress != _currentIPAddress || PortNumber != _currentPortNumber) && HasErrors == false;
        }

        private void Save()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // Opened before branching; a null result throws on the cluster manager path but is
                // only logged on the instrument path.
                var config = CustomConfigFile.CreateCustomConfigFile(Standards.Instance.SonoLab10ConfigFile);
                string msg;
                if (InstrumentConfiguration.ApplicationType.IsClusterManager())
                {
                    if (config == null)
                    {
                        throw new Exception("Unable to update the SonoLab.config file");
                    }

                    InstrumentConfiguration.API_IPAddress = IPAddress;
                    config.UpdateSetting("API_IPAddress", IPAddress);
                    _currentIPAddress = IPAddress;

                    msg = "The new IP address has been saved to the SonoLab.config file.";
                    StaticDialogBoxManager.ShowMessage(
                        message: $"{msg}\n\nRestart any running copy of of SonoLab for the new API Address to be used.",
                        title: "API IP Address Updated",
                        buttons: MessageBoxButton.OK,
                        image: MessageBoxImage.Information);

                    // Other listeners receive the new address; the port is not part of this path.
                    _eventAggregator.GetEvent<Events.RemoteApiIPChanged>().Publish(IPAddress);
                    DialogResult = true;
                    RequestClose();
                }
                else if (_instrumentStatus.RemoteApiIsConnected)
                {
                    // Shows a notice and returns with the dialog still open and nothing written,
                    // so the user can disconnect the client and retry.
                    StaticDialogBoxManager.ShowMessage(
                        message: $"A client is connected to the API.\n\nPlease disconnect the client before changing the IP address and port.",
                        title: "API Client is Connected",
                        buttons: MessageBoxButton.OK,
                        image: MessageBoxImage.Information);

                    return;
                }
                else
                {
                    // Live status is updated even when the config file could not be opened, so the
                    // restarted server uses the new values in that case too.
                    _instrumentStatus.RemoteApiIPAddress = IPAddress;
                    _instrumentStatus.RemoteApiPortNumber = PortNumber.ToUInt16(0);
                    if (config == null)
                    {
                        msg = "Unable to update the SonoLab.config file";
                        _logger.Error($"Unable to open custom configuration file: {Standards.Instance.SonoLab10ConfigFile}");
                    }
                    else
                    {
                        config.UpdateSetting("API_IPAddress", IPAddress);
                        _currentIPAddress = IPAddress;
                        config.UpdateSetting("API_Port", PortNumber);
                        _currentPortNumber = PortNumber;
                        msg = "The new IP address and port number have been saved to the SonoLab.config file.";
                    }

                    // Restarts the server on the address and port just stored in
                    // _instrumentStatus, blocking the calling thread for 100 ms between stop and
                    // start.
                    _remoteApi.Stop();
                    Thread.Sleep(100);
                    _remoteApi.Start(_instrumentStatus.RemoteApiIPAddress, _instrumentStatus.RemoteApiPortNumber);
                    string msg2 = "The API server has been updated to use the new IP address and port.";
                    StaticDialogBoxManager.ShowMessage(
                        message: $"{msg}\n\n{msg2}",
                        title: "API IP Address Updated",
                        buttons: MessageBoxButton.OK,
                        image: MessageBoxImage.Information);

                    DialogResult = true;
                    RequestClose();
                }
            }, _logger, "SonoLab Error");
        }
    }
}
