/*
 * Drives the cluster-manager dialogs that find instruments on the network and then add, revert or
 * identify one of them. FindInstrumentsViewModel is the list dialog. Its Find command opens a
 * FindingProgressViewModel dialog and reads that dialog's DiscoveredInstruments once ShowDialog
 * returns. It then wraps each result in a ClusterInstrumentViewModel for display. Add asks for a
 * name and type through SetInstrumentNameViewModel, and revert goes through a
 * RemoveInstrumentViewModel in revert mode; both drop the handled instrument from the list by its
 * acoustic IP. Long operations run on Task.Run inside the base class's DoBusy, and the progress
 * and remove dialogs append every ClusterInstrumentMessageChanged payload to their StatusMessage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Taldarix.Common;
using Events = Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Cluster;
using Prism.Commands;
using Prism.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// Progress dialog for a network search whose DiscoveredInstruments carries the result back to
    /// the dialog that opened it.
    /// </summary>
    public class FindingProgressViewModel : DialogViewModelBase
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();
        private IClusterManagement _clusterManagement;
        private string _statusMessage;
        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        /// <summary>
        /// Null until FindInstruments finishes; it is assigned on the worker task before Cancel
        /// runs.
        /// </summary>
        public List<ClusterInstrument> DiscoveredInstruments { get; private set; }

        public DelegateCommand CancelCommand { get; set; }

        public FindingProgressViewModel(IClusterManagement clusterManagement)
        {
            _clusterManagement = clusterManagement; 

            CancelCommand = new DelegateCommand(CancelFind);
            StatusMessage = string.Empty;

            // Each published message is appended to the existing text rather than replacing it,
            // and the first append starts from the empty string set just above.
            _eventAggregator.GetEvent<Events.ClusterInstrumentMessageChanged>().Subscribe(statusMessage => this.StatusMessage += statusMessage);
        }

        private void CancelFind()
        {
            UILogger.LogCommand(UICommand.ClusterManager_FindingProgress_Cancel);
            // Only forwards a cancellation request to the cluster manager and does not call Cancel
            // itself; the Cancel call in FindInstruments still runs only once
            // FindClusterInstruments has returned.
            _clusterManagement.CancelFindInstruments();
        }

        public void FindInstruments()
        {
            // Runs off the calling thread so the dialog stays responsive, and the wait cursor
            // covers the whole blocking search.
            Task.Run(() =>
            {
                _logger.Info("Searching network for clustered instruments.");
                UIHelpers.UseWaitCursor(() =>
                {
                    DiscoveredInstruments = _clusterManagement.FindClusterInstruments();
                    // Called only after the assignment above, so a caller reading
                    // DiscoveredInstruments once the dialog returns sees this search's result.
                    Cancel();
                });
            });
        }
    }

    /// <summary>
    /// Status dialog for one of two operations, chosen by which constructor is used: removing a
    /// named instrument from the cluster, or reverting a ClusterInstrument to default settings.
    /// _revertOnly records the mode, and Title is set to match.
    /// </summary>
    public class RemoveInstrumentViewModel : DialogViewModelBase
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();
        private IClusterManagement _clusterManagement;
        private const string REMOVE_DIALOG_TITLE = "Remove Instrument from Cluster";
        private const string REVERT_DIALOG_TITLE = "Revert Cluster Instrument";
        private ClusterInstrument _clusterInstrument;
        private bool _revertOnly;

        /// <summary>
        /// True only once RevertInstrument has returned without throwing in revert mode; the caller
        /// checks it after the dialog returns to decide whether to drop the entry from its list.
        /// </summary>
        public bool Reverted { get; private set; }

        private string _statusMessage;
        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        public string InstrumentName { get; set; }
        public string Title { get; set; }
        public DelegateCommand CloseCommand { get; set; }

        /// <summary>
        /// Remove mode identifies the instrument only by name, and _clusterInstrument stays null.
        /// </summary>
        public RemoveInstrumentViewModel(IClusterManagement clusterManagement, string instrumentName)
        {
            _clusterManagement = clusterManagement;
            CloseCommand = new DelegateCommand(CloseRemove);

            _eventAggregator.GetEvent<Events.ClusterInstrumentMessageChanged>().Subscribe(statusMessage => this.StatusMessage += statusMessage);

            this.InstrumentName = instrumentName;
            Title = REMOVE_DIALOG_TITLE;

            _revertOnly = false;
        }

        /// <summary>
        /// Revert mode leaves InstrumentName unset, so the log line in RemoveInstrument reads
        /// "Removing instrument from the cluster" with no name.
        /// </summary>
        public RemoveInstrumentViewModel(IClusterManagement clusterManagement, ClusterInstrument clusterInstrument = null)
        {
            _clusterManagement = clusterManagement;
            CloseCommand = new DelegateCommand(CloseRemove);

            _eventAggregator.GetEvent<Events.ClusterInstrumentMessageChanged>().Subscribe(statusMessage => this.StatusMessage += statusMessage);

            _clusterInstrument = clusterInstrument;
            Title = REVERT_DIALOG_TITLE;

            _revertOnly = true;
        }

        private void CloseRemove()
        {
            UILogger.LogCommand(UICommand.ClusterManager_RemoveInstrument_Close);
            Cancel();
        }

        public void RemoveInstrument()
        {
            // Adds a leading space only when a name exists. A name of "Alpha" logs "Removing
            // instrument Alpha from the cluster", and an empty name logs the sentence without a
            // double space.
            string instrumentName = string.IsNullOrEmpty(this.InstrumentName) ? "" : " " + this.InstrumentName;
            Task.Run(() =>
            {
                _logger.Info("Removing instrument" + instrumentName + " from the cluster");

                UIHelpers.UseWaitCursor(() =>
                {
                    base.DoBusy(() =>
                    {
                        // Any exception from either cluster call is caught here, so the failure is
                        // reported through a message box, the status text and the error log
                        // instead of leaving the worker task.
                        try
                        {
                            // Execute the remove of the instrument
                            if (false == _revertOnly)
                            {
                                _clusterManagement.RemoveInstrument(this.InstrumentName);
                                // StatusMessage is still null if no cluster message arrived; C#
                                // string concatenation treats null as empty, so the success text
                                // still appears.
                                this.StatusMessage = StatusMessage + "\nInstrument " + this.InstrumentName + " has been successfully been removed from the cluster\n\n";
                            }
                            else
                            {
                                _clusterManagement.RevertInstrument(_clusterInstrument);
                                this.StatusMessage += "\nInstrument has been successfully been reverted to default settings\n\n";
                                // Set only after RevertInstrument returns, so a revert that throws
                                // leaves Reverted false.
                                Reverted = true;
                            }
                        }
                        catch (System.Exception exception)
                        {
                            string message = string.Empty;
                            if (false == _revertOnly)
                            {
                                message = "Failed to remove instrument " + this.InstrumentName + " from the cluster." + System.Environment.NewLine + exception.Message;
                                StaticDialogBoxManager.ShowMessage(message, "Remove Instrument Failed",
                                                                 MessageBoxButton.OK,
                                                                 MessageBoxImage.Error);
                            }
                            else
                            {
                                message = "Failed to revert instrument to default settings." + System.Environment.NewLine + exception.Message;
                                StaticDialogBoxManager.ShowMessage(message, "Revert Instrument Failed",
                                                                 MessageBoxButton.OK,
                                                                 MessageBoxImage.Error);
                            }

                            // The same failure text is kept in the dialog's status area and
                            // written to the error log, in addition to the message box.
                            this.StatusMessage = StatusMessage + "\n" + message;
                            _logger.Error(message);
                        }
                    });
                });
            });
        }
    }

    /// <summary>
    /// List dialog for the last search. _discoveredClusterInstruments is the model list, and
    /// DiscoveredInstruments is rebuilt from it as view models each time that list changes.
    /// </summary>
    public class FindInstrumentsViewModel : DialogViewModelBase
    {
        private static ILogger _logger = LoggerManager.GetLogger();
        private List<ClusterInstrument> _discoveredClusterInstruments = new List<ClusterInstrument>();
        private IClusterRepository _clusterRepository;
        private IClusterManagement _clusterManagement;
        /// <summary>
        /// Compared with the motion and RFID IPs in CanAddAndRevert; an entry showing this value
        /// for either cannot be added or reverted.
        /// </summary>
        private const string NA = "N/A";

        public ObservableCollection<ClusterInstrumentViewModel> DiscoveredInstruments{ get; private set; }

        public DelegateCommand FindCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand RevertCommand { get; private set; }
        public DelegateCommand IdentifyCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }

        public FindInstrumentsViewModel(IClusterManagement clusterManagement, IClusterRepository clusterRepository)
        {
            _clusterManagement = clusterManagement;
            _clusterRepository = clusterRepository;

            // All five commands are disabled while IsBusy is set, and UpdateUI re-queries them so
            // the buttons follow busy state and selection.
            FindCommand = new DelegateCommand(FindInstruments, () => !IsBusy);
            AddCommand = new DelegateCommand(AddInstrument, CanAddAndRevert);
            RevertCommand = new DelegateCommand(RevertInstrument, CanAddAndRevert);
            IdentifyCommand = new DelegateCommand(IdentifyInstrument, CanIdentify);
            CloseCommand = new DelegateCommand(Cancel, () => !IsBusy);
            DiscoveredInstruments = new ObservableCollection<ClusterInstrumentViewModel>();
        }

        private void UpdateDiscoveredInstruments()
        {
            PopulateDiscoveredInstruments();
            this.RaisePropertyChanged("ClusterInstruments");
        }

        /// <summary>
        /// Re-evaluated on each access, so every read reflects the current IsSelected flags.
        /// </summary>
        private IEnumerable<ClusterInstrumentViewModel> SelectedViewModels => DiscoveredInstruments.Where(uvm => uvm.IsSelected);

        public void SelectionChanged()
        {
            UpdateUI();
        }

        /// <summary>
        /// Callers run on worker tasks, so the collection is cleared and refilled through
        /// UIHelpers.InvokeAsync. A new ClusterInstrumentViewModel is created per model, so
        /// selection state on the old view models is not carried over.
        /// </summary>
        public void PopulateDiscoveredInstruments()
        {
            UIHelpers.InvokeAsync(() =>
            {
                DiscoveredInstruments.Clear();
                DiscoveredInstruments.AddRange(_discoveredClusterInstruments.Select(instrument => new ClusterInstrumentViewModel(instrument)));
            });
        }

        /// <summary>
        /// Matches on the acoustic controller IP. If nothing matches, Find returns null and Remove
        /// removes nothing, but the display is still rebuilt.
        /// </summary>
        private void RemoveProccessedInstrumentFromList(string acousticIP)
        {
            _discoveredClusterInstruments.Remove(_discoveredClusterInstruments.Find(x => x.AcousticController_IP == acousticIP));
            PopulateDiscoveredInstruments();
        }

        /// <summary>
        /// Requires exactly one selected entry and no running operation; zero or several selected
        /// entries disable Identify.
        /// </summary>
        public bool CanIdentify()
        {
            return SelectedViewModels.Count() == 1 && false == IsBusy;
        }

        /// <summary>
        /// Example: a single selected entry whose motion IP is "N/A" fails the All check, so Add
        /// and Revert stay disabled while Identify, which needs only the single selection, is
        /// enabled.
        /// </summary>
        public bool CanAddAndRevert()
        {
            return CanIdentify() && SelectedViewModels.All(vm => vm.MotionController_IP != NA && vm.RFIDController_IP != NA);
        }

        /// <summary>
        /// Re-queries CanExecute on all five commands so bound buttons pick up changes in busy
        /// state and selection.
        /// </summary>
        protected override void UpdateUI()
        {
            FindCommand.RaiseCanExecuteChanged();
            AddCommand.RaiseCanExecuteChanged();
            RevertCommand.RaiseCanExecuteChanged();
            IdentifyCommand.RaiseCanExecuteChanged();
            CloseCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Runs the progress dialog inside DoBusy. When ShowDialog returns, that dialog's
        /// DiscoveredInstruments replaces the whole previous result list and the display is
        /// rebuilt.
        /// </summary>
        public void FindInstruments()
        {
            Task.Run(() =>
            {
                UILogger.LogCommand(UICommand.ClusterManager_FindInstruments_Find);
                base.DoBusy(() =>
                {
                    ExceptionHandler.ExecuteLogAndDisplayException(() =>
                    {
                        // Execute the find of the instruments
                        var findViewModel = new FindingProgressViewModel(_clusterManagement);
                        StaticDialogBoxManager.ShowDialog(findViewModel);
                        _discoveredClusterInstruments = findViewModel.DiscoveredInstruments;
                        UpdateDiscoveredInstruments();
                    }, _logger);
                });
            }); 
        }

        /// <summary>
        /// The capacity check runs on the calling thread before any worker starts. Example: with a
        /// maximum of 8 and 8 instruments already in the repository, the warning is shown and
        /// nothing else happens.
        /// </summary>
        public void AddInstrument()
        {
            if (_clusterRepository.ClusterInstruments.Count() >= InstrumentConfiguration.Cluster_MaxNumberOfInstruments)
            {
                StaticDialogBoxManager.ShowMessage(string.Format("The cluster already contains the maximum allowed number of instruments ({0})", InstrumentConfiguration.Cluster_MaxNumberOfInstruments),
                        "Cannot Add Instrument to Cluster",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                return;
            }

            Task.Run(() =>
            {
                UILogger.LogCommand(UICommand.ClusterManager_FindInstruments_Add);
                base.DoBusy(() =>
                {
                    ExceptionHandler.ExecuteLogAndDisplayException(() =>
                    {
                        var setNameViewModel = new SetInstrumentNameViewModel(_clusterRepository);
                        var dialogResult = StaticDialogBoxManager.ShowDialog(setNameViewModel);

                        // Proceeds whenever the name dialog reports a result;
                        // SetInstrumentNameViewModel sets DialogResult to true only after its
                        // duplicate-name check passes.
                        if (dialogResult.HasValue)
                        {
                            var name = setNameViewModel.InstrumentName;
                            var instrumentType = setNameViewModel.SelectedInstrumentType;
                            // Single throws unless exactly one entry is selected, and the
                            // surrounding ExceptionHandler call receives that exception. Each of
                            // these three lines re-runs the selection query.
                            var acousticIP = SelectedViewModels.Single().AcousticController_IP;
                            var motionIP = SelectedViewModels.Single().MotionController_IP;
                            var RFIDIP = SelectedViewModels.Single().RFIDController_IP;
                            _clusterManagement.AddDiscoveredInstrument(new ClusterInstrument(name, acousticIP, motionIP, RFIDIP, "", instrumentType));
                            // Reached only after AddDiscoveredInstrument returns without throwing,
                            // so an instrument that failed to add stays listed.
                            RemoveProccessedInstrumentFromList(acousticIP);
                            StaticDialogBoxManager.ShowMessage("Discovered instrument " + name + " has been added to the cluster",
                                                        "",
                                                        MessageBoxButton.OK,
                                                        MessageBoxImage.None);
                        }
                        else
                        {
                            _logger.Info("Add discovered instrument canceled");
                        }
                    }, _logger);
                });
            }); 
        }

        private void RevertInstrument()
        {
            Task.Run(() =>
            {
                UILogger.LogCommand(UICommand.ClusterManager_FindInstruments_Revert);
                UIHelpers.UseWaitCursor(() =>
                {
                    base.DoBusy(() =>
                    {
                        ExceptionHandler.ExecuteLogAndDisplayException(() =>
                        {
                            // Execute the revert of the instrument
                            var cvm = this.SelectedViewModels.Single();
                            // The confirmation is asked from the worker task while busy; answering
                            // No leaves the list and the instrument unchanged.
                            string msg = "Reverting a Cluster Instrument cannot be reversed.\n" +
                                         "This operation will take a few minutes and cannot be interupted.\n\n" +
                                         "Do you wish to revert the selected instrument to default settings?";

                            if (MessageBoxResult.Yes == StaticDialogBoxManager.ShowMessage(msg, "Revert Instrument",
                                                                     MessageBoxButton.YesNo,
                                                                     MessageBoxImage.Question))
                            {
                                var acousticIP = this.SelectedViewModels.Single().AcousticController_IP;
                                var motionIP = this.SelectedViewModels.Single().MotionController_IP;
                                var rfidIP = this.SelectedViewModels.Single().RFIDController_IP;
                                // Uses the revert-mode constructor, built from the three
                                // controller IPs of the selected entry, so the dialog reverts
                                // rather than removes.
                                var removeVm = new RemoveInstrumentViewModel(_clusterManagement, new ClusterInstrument("NA", acousticIP, motionIP, rfidIP));
                                StaticDialogBoxManager.ShowDialog(removeVm);
                                // Reverted stays false unless the revert call returned without
                                // throwing, so a failed revert keeps the entry listed.
                                if (removeVm.Reverted)
                                {
                                    RemoveProccessedInstrumentFromList(acousticIP);
                                    StaticDialogBoxManager.ShowMessage("Discovered instrument has been reverted to default settings.",
                                                                "",
                                                                MessageBoxButton.OK,
                                                                MessageBoxImage.None);
                                }
                            }
                        }, _logger);
                    });
                });
            }); 
        }

        private void IdentifyInstrument()
        {
            Task.Run(() =>
            {
                UILogger.LogCommand(UICommand.ClusterManager_FindInstruments_Identify);
                UIHelpers.UseWaitCursor(() =>
                {
                    base.DoBusy(() =>
                    {
                        ExceptionHandler.ExecuteLogAndDisplayException(() =>
                        {
                            // Execute the identify of the instrument
                            var acousticIP = this.SelectedViewModels.Single().AcousticController_IP;
                            // Uses only the acoustic controller IP of the single selected entry,
                            // and the list is not changed afterwards.
                            _clusterManagement.IdentifyInstrument(acousticIP);
                        }, _logger);
                    });
                });
            });
        }
    }
}
