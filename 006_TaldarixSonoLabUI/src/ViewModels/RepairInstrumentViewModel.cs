/*
 * Lets the user pick one controller board of a cluster instrument (acoustic, motion or RFID) and
 * pass that board's IP, as recorded on the ClusterInstrument, to IClusterManagement.ChangeBoardIP.
 * The three bool properties act as a radio group over _boardToChange, and selecting one also
 * copies the matching IP into _newBoardIP. ChangeIP asks for confirmation and then runs the change
 * inside DoBusy on a worker task. It appends success or failure text to StatusMessage alongside
 * any ClusterInstrumentMessageChanged payloads.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Taldarix.Common;
using Events = Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Cluster;
using Prism.Commands;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class RepairInstrumentViewModel : DialogViewModelBase
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();
        private IClusterManagement _clusterManagement;
        private ClusterInstrument _clusterInstrument;
        /// <summary>
        /// The board and IP that ChangeIP sends; the Change*IP setters always update the two
        /// together.
        /// </summary>
        private ChangeBoardIPType _boardToChange = ChangeBoardIPType.Acoustic;
        private string _newBoardIP = string.Empty;

        public string InstrumentName => _clusterInstrument.Name;

        public bool ChangeAcousticIP
        {
            get => _boardToChange == ChangeBoardIPType.Acoustic;

            set
            {
                // Assigning false is ignored, so deselecting one option never clears the choice;
                // the next true assignment decides the board and IP.
                if (true == value)
                {
                    _boardToChange = ChangeBoardIPType.Acoustic;
                    _newBoardIP = _clusterInstrument.AcousticController_IP;
                }
            }
        }

        public bool ChangeMotionIP
        {
            get => _boardToChange == ChangeBoardIPType.Motion;

            set
            {
                if (true == value)
                {
                    _boardToChange = ChangeBoardIPType.Motion;
                    _newBoardIP = _clusterInstrument.MotionController_IP;
                }
            }
        }

        public bool ChangeRFIDIP
        {
            get => _boardToChange == ChangeBoardIPType.RFID;

            set
            {
                if (true == value)
                {
                    _boardToChange = ChangeBoardIPType.RFID;
                    _newBoardIP = _clusterInstrument.RFIDController_IP;
                }
            }
        }

        private string changeAcousticBoardIPText;
        public string ChangeAcousticBoardIPText
        {
            get => changeAcousticBoardIPText;
            set => SetProperty(ref changeAcousticBoardIPText, value);
        }

        private string changeMotionBoardIPText;
        public string ChangeMotionBoardIPText
        {
            get => changeMotionBoardIPText;
            set => SetProperty(ref changeMotionBoardIPText, value);
        }

        private string changeRFIDBoardIPText;
        public string ChangeRFIDBoardIPText
        {
            get => changeRFIDBoardIPText;
            set => SetProperty(ref changeRFIDBoardIPText, value);
        }

        private string _statusMessage;
        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        public DelegateCommand ChangeIPCommand { get; set; }

        public DelegateCommand CloseCommand { get; set; }

        public RepairInstrumentViewModel(IClusterManagement clusterManagement, ClusterInstrument clusterInstrument)
        {
            _clusterManagement = clusterManagement;
            _clusterInstrument = clusterInstrument;

            ChangeIPCommand = new DelegateCommand(ChangeIP, () => !IsBusy);
            CloseCommand = new DelegateCommand(CloseDialog, () => !IsBusy);

            // Button labels are built once here from the instrument's current controller IPs.
            ChangeAcousticBoardIPText = "Change Acoustic IP to " + _clusterInstrument.AcousticController_IP;
            ChangeMotionBoardIPText = "Change Motion IP to " + _clusterInstrument.MotionController_IP;
            ChangeRFIDBoardIPText = "Change RFID IP to " + _clusterInstrument.RFIDController_IP;
            // Needed even though _boardToChange already starts as Acoustic, because this setter is
            // what copies the acoustic IP into _newBoardIP, which would otherwise stay empty.
            this.ChangeAcousticIP = true;

            _eventAggregator.GetEvent<Events.ClusterInstrumentMessageChanged>().Subscribe(statusMessage => this.StatusMessage += statusMessage);
        }

        protected override void UpdateUI()
        {
            ChangeIPCommand.RaiseCanExecuteChanged();
            CloseCommand.RaiseCanExecuteChanged();
        }

        private void ChangeIP()
        {
            Task.Run(() =>
            {
                UILogger.LogDictionary(UICommand.ClusterManager_RepairInstrument_ChangeIP, new Dictionary<string, object> { { "Board Type", _boardToChange.ToDescription() }, { "New IP", _newBoardIP } });
                string msg = "Changing the IP address of the " + _boardToChange.ToDescription() + " board.\n\n" +
                    "This operation will take a few minutes and cannot be interupted.";

                // The confirmation comes before the wait cursor and DoBusy, so choosing Cancel
                // returns without entering the busy state.
                if (MessageBoxResult.Cancel == StaticDialogBoxManager.ShowMessage(msg, "Change Controller Board IP",
                                                                     MessageBoxButton.OKCancel,
                                                                     MessageBoxImage.Information))
                {
                    _logger.Info("Change controller board IP canceled");
                    return;
                }

                UIHelpers.UseWaitCursor(() =>
                    {
                        base.DoBusy(() =>
                        {
                            try
                            {
                                // Execute the change of the IP
                                _logger.Info("Changing IP address of the " + _boardToChange.ToDescription() + " board to " + _newBoardIP);
                                // _newBoardIP holds the IP copied from _clusterInstrument when the
                                // board was chosen; for example, choosing Motion sends the
                                // instrument's MotionController_IP.
                                _clusterManagement.ChangeBoardIP(_boardToChange, _newBoardIP);
                                this.StatusMessage = StatusMessage + "\n" + _boardToChange.ToDescription() + " board has been successfully changed\n\n";
                            }
                            catch (System.Exception exception)
                            {
                                // msg is reused for the failure text, which is shown in a message
                                // box, logged and appended to the status text.
                                msg = "Failed to change " + _boardToChange.ToDescription() + " board to " + _newBoardIP + "."
                                    + System.Environment.NewLine
                                    + exception.Message;
                                StaticDialogBoxManager.ShowMessage(msg, "Cannot Change IP Address",
                                                                 MessageBoxButton.OK,
                                                                 MessageBoxImage.Error);
                                _logger.Error(msg);
                                this.StatusMessage = StatusMessage + System.Environment.NewLine + msg;
                            }
                        });
                    });
            });

        }

        private void CloseDialog()
        {
            UILogger.LogCommand(UICommand.ClusterManager_RepairInstrument_Close);
            Cancel();
        }
    }
}
