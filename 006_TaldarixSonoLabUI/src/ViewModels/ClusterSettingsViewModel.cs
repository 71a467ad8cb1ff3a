/*
 * Backs the dialog that lists the instruments already in the group and lets the user rename,
 * remove, repair or identify exactly one selected member. The list is rebuilt from the repository
 * when the dialog is built and again whenever the instruments-changed event is published, and each
 * rebuild is queued through UIHelpers.InvokeAsync. Every action command shares one CanExecute
 * predicate: exactly one selected row and not busy. SelectionChanged must be called for those
 * predicates to be re-read. Rename, remove and repair first ask the cluster management whether the
 * instrument is connected, and open their follow-up dialog only when it is not; identify calls the
 * cluster management directly inside DoBusy.
 */
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Taldarix.SonoLab.Cluster;
using Taldarix.Common.FileSystem;
using System.Windows;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ClusterSettingsViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Static, so one logger serves every instance; it is handed to ExceptionHandler so
        /// failures inside the actions are logged under this class.
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Source of the instrument list; it is also handed to the rename dialog.
        /// </summary>
        IClusterRepository _clusterRepository;
        /// <summary>
        /// Used here for connection checks and identify, and passed to each child dialog that
        /// performs the actual change.
        /// </summary>
        private IClusterManagement _clusterManagement;
        /// <summary>
        /// Cleared and refilled in place rather than replaced, so bindings stay attached to the
        /// same collection instance for the life of the dialog.
        /// </summary>
        public ObservableCollection<ClusterInstrumentViewModel> ClusterInstruments { get; private set; }

        /// <summary>
        /// Read from configuration on every get, with no change notification, so a change to the
        /// flag while the dialog is open is not pushed to the view.
        /// </summary>
        public bool InstrumentTypeVisible => InstrumentConfiguration.Taldarix_IncludeML230InCluster;

        public DelegateCommand RenameCommand { get; private set; }
        public DelegateCommand RemoveCommand { get; private set; }
        public DelegateCommand RepairCommand { get; private set; }
        public DelegateCommand IdentifyCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterSettingsViewModel" /> class.
        /// </summary>
        /// <param name="clusterManagement">The cluster management.</param>
        /// <param name="clusterRepository">The cluster repository.</param>
        public ClusterSettingsViewModel(IClusterManagement clusterManagement, IClusterRepository clusterRepository)
        {
            _clusterManagement = clusterManagement;
            _clusterRepository = clusterRepository;

            // Rename, remove, repair and identify all use OneItemSelected, so changing that
            // predicate changes when all four are enabled.
            RenameCommand = new DelegateCommand(RenameInstrument, OneItemSelected);
            RemoveCommand = new DelegateCommand(RemoveInstrument, OneItemSelected);
            RepairCommand = new DelegateCommand(RepairInstrument, OneItemSelected);
            IdentifyCommand = new DelegateCommand(IdentifyInstrument, OneItemSelected);
            // No CanExecute predicate, so Close stays enabled even while busy.
            CloseCommand = new DelegateCommand(CloseDialog);

            ClusterInstruments = new ObservableCollection<ClusterInstrumentViewModel>();
            // The refill is queued rather than run inline, so the collection may still be empty
            // just after the constructor returns.
            PopulateClusterInstruments();

            // _eventAggregator comes from the base class; from here on, every publish of
            // ClusterInstrumentsChanged discards and rebuilds the list.
            _eventAggregator.GetEvent<Common.Events.ClusterInstrumentsChanged>().Subscribe(
                UpdateClusterInstruments);

        }
        /// <summary>
        /// Updates the cluster instruments.
        /// </summary>
        private void UpdateClusterInstruments()
        {
            // The new view models replace the old ones, so any IsSelected flag set on the previous
            // rows is lost.
            PopulateClusterInstruments();
            // The collection instance is unchanged; this extra notification makes bindings on the
            // property itself re-read it.
            RaisePropertyChanged("ClusterInstruments");
        }

        /// <summary>
        /// Method-group form used as the Func&lt;bool&gt; for the four action commands.
        /// </summary>
        public bool OneItemSelected() => HasOneSelectedItem();

        /// <summary>
        /// Determines whether this instance has one selected items.
        /// </summary>
        /// <returns></returns>
        public bool HasOneSelectedItem()
        {
            // Re-runs the IsSelected filter on each call. Two selected rows give Count 2 and
            // false; one selected row while IsBusy is true also gives false.
            return SelectedViewModels.Count() == 1 && !IsBusy;
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        protected override void UpdateUI()
        {
            // Prism's DelegateCommand does not re-query CanExecute by itself, so every selection
            // or busy change must reach this method for the buttons to enable or disable.
            RenameCommand.RaiseCanExecuteChanged();
            RemoveCommand.RaiseCanExecuteChanged();
            RepairCommand.RaiseCanExecuteChanged();
            IdentifyCommand.RaiseCanExecuteChanged();
            CloseCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Gets the selected view models.
        /// </summary>
        /// <value>
        /// The selected view models.
        /// </value>
        private IEnumerable<ClusterInstrumentViewModel> SelectedViewModels
        {
            // A deferred query, so each enumeration reflects the rows' current IsSelected values;
            // nothing is cached.
            get { return ClusterInstruments.Where(uvm => uvm.IsSelected); }
        }

        /// <summary>
        /// Nothing in this class watches IsSelected, so this is the only path by which a selection
        /// change re-evaluates the commands.
        /// </summary>
        public void SelectionChanged()
        {
            UpdateUI();
        }

        /// <summary>
        /// Populates the cluster instruments.
        /// </summary>
        public void PopulateClusterInstruments()
        {
            UIHelpers.InvokeAsync(() =>
            {
                // Clearing first means an instrument that left the repository disappears from the
                // list instead of lingering.
                ClusterInstruments.Clear();
                
                ClusterInstruments.AddRange(
                    GetClusterInstruments().Select(instrument => new ClusterInstrumentViewModel(instrument)));
            });
        }

        /// <summary>
        /// Gets the cluster instruments.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ClusterInstrument> GetClusterInstruments()
        {
            // Returns the repository's sequence as is; ordering and contents are whatever the
            // repository exposes.
            return _clusterRepository.ClusterInstruments;
        }

        /// <summary>
        /// Renames the instrument.
        /// </summary>
        public void RenameInstrument()
        {
            //if we run this on UI thread, it will hang usability of the app until the operation is complete
            Task.Run(() =>
            {
                // Single requires exactly one selected row, which the CanExecute predicate ensured
                // when the command was enabled. It throws if the selection no longer has exactly
                // one row, and this line is outside the ExceptionHandler wrapper.
                var instrumentViewModel = SelectedViewModels.Single();
                // The name is captured once and used for the log entry, the connection check and
                // the refusal text.
                var instrumentName = instrumentViewModel.Name;

                // Logged before the connection check, so refused attempts are recorded too.
                UILogger.LogValue(UICommand.ClusterManager_Settings_Rename, instrumentName);

                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                                                               {
                                                                   var sonolabIsRunning = false;
                                                                   // The result is written to the captured local by the
                                                                   // lambda and read on the next statement.
                                                                   UIHelpers.UseWaitCursor(() =>
                                                                                           {
                                                                                               sonolabIsRunning = _clusterManagement.IsInstrumentConnected(instrumentName);
                                                                                           });
        
                                                                   // True means the instrument's control software is
                                                                   // running; in that case no rename dialog is opened.
                                                                   if (!sonolabIsRunning)
                                                                   {
                                                                       var riPopup = new RenameInstrumentViewModel(_clusterManagement, _clusterRepository);
                                                                       // The current name is supplied before the dialog is
                                                                       // shown, so the popup starts from the instrument
                                                                       // being renamed.
                                                                       riPopup.InitializeRename(instrumentName);
                                                                       StaticDialogBoxManager.ShowDialog(riPopup);
                                                                   }
                                                                   else
                                                                   {
                                                                       StaticDialogBoxManager.ShowMessage("Instrument [" + instrumentName + "] cannot be renamed while it's instance of SonoLab is running.", "Cannot rename instrument", 
                                                                           MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                                                   }
                                                               }, _logger);
                });        
        }



        /// <summary>
        /// Removes the instrument.
        /// </summary>
        private void RemoveInstrument()
        {
            Task.Run(() =>
                     {
                         var instrumentViewModel = SelectedViewModels.Single();
                         var instrumentName = instrumentViewModel.Name;

                         UILogger.LogValue(UICommand.ClusterManager_Settings_Remove, instrumentName);

                         ExceptionHandler.ExecuteLogAndDisplayException(() =>
                                                                        {
                                                                            // Confirmation comes before the connection check, so
                                                                            // answering No returns without contacting the
                                                                            // instrument.
                                                                            var msg = "Removal of an Instrument in the Cluster cannot be reversed.\n" +
                                                                                      "This operation will take a few minutes and cannot be interupted.\n\n" +
                                                                                      "Do you wish to remove the " + instrumentViewModel.Name + " instrument from the cluster?";

                                                                            // Confirm active instrument delete
                                                                            if (MessageBoxResult.Yes == StaticDialogBoxManager.ShowMessage(msg, "Remove Instrument", MessageBoxButton.YesNo, MessageBoxImage.Question))
                                                                            {
                                                                                var sonolabIsRunning = false;
                                                                                UIHelpers.UseWaitCursor(() =>
                                                                                {
                                                                                    // Same connection check as rename; only a
                                                                                    // disconnected instrument may be removed.
                                                                                    sonolabIsRunning = _clusterManagement.IsInstrumentConnected(instrumentName);
                                                                                });

                                                                                if (!sonolabIsRunning)
                                                                                {
                                                                                    // remove ClusterInstrument
                                                                                    var remPopup = new RemoveInstrumentViewModel(_clusterManagement, instrumentName);
                                                                                    StaticDialogBoxManager.ShowDialog(remPopup);
                                                                                }
                                                                                else
                                                                                {
                                                                                    StaticDialogBoxManager.ShowMessage("Instrument [" + instrumentName + "] cannot be deleted while its instance of SonoLab is running.", "Cannot remove instrument", 
                                                                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                                                                }
                                                                            }
                                                                        }, _logger);
                     });

        }

        /// <summary>
        /// Repairs the instrument.
        /// </summary>
        private void RepairInstrument()
        {
            Task.Run(() =>
                     {
                         var instrumentViewModel = SelectedViewModels.Single();
                         var instrumentName = instrumentViewModel.Name;

                         UILogger.LogValue(UICommand.ClusterManager_Settings_Repair, instrumentName);

                         ExceptionHandler.ExecuteLogAndDisplayException(() =>
                                                                        {
                                                                            var sonolabIsRunning = false;
                                                                            UIHelpers.UseWaitCursor(() =>
                                                                                                    {
                                                                                                        sonolabIsRunning = _clusterManagement.IsInstrumentConnected(instrumentName);
                                                                                                    });

                                                                            if (!sonolabIsRunning)
                                                                            {
                                                                                // Rebuilds the instrument record from the row's
                                                                                // stored name, three controller addresses, API port
                                                                                // and type, in the order the constructor takes them.
                                                                                // Repair therefore reuses the values currently shown
                                                                                // in the list.
                                                                                var instrument_ClusterInfo = new ClusterInstrument(
                                                                                    instrumentViewModel.Name,
                                                                                    instrumentViewModel.AcousticController_IP,
                                                                                    instrumentViewModel.MotionController_IP,
                                                                                    instrumentViewModel.RFIDController_IP,
                                                                                    instrumentViewModel.API_Port,
                                                                                    instrumentViewModel.InstrumentType);                                                                                

                                                                                // Reinitialize instrument connection
                                                                                var repairPopup = new RepairInstrumentViewModel(_clusterManagement, instrument_ClusterInfo);
                                                                                StaticDialogBoxManager.ShowDialog(repairPopup);
                                                                            }
                                                                            else
                                                                            {
                                                                                
                                                                                // Repair is refused under the same condition as
                                                                                // rename and remove.
                                                                                StaticDialogBoxManager.ShowMessage("Instrument [" + instrumentName + "] cannot be repaired while its instance of SonoLab is running.", "Cannot repair instrument",
                                                                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                                                            }
                                                                        }, _logger);
                     });
        }

        /// <summary>
        /// Unlike the other actions, identify performs no connection check and opens no follow-up
        /// dialog; it runs inside DoBusy, and the selection is read inside the wrapper.
        /// </summary>
        private void IdentifyInstrument()
        {
            Task.Run(() =>
                     {
                         // Logs the command without a value, so the log does not record which
                         // instrument was identified.
                         UILogger.LogCommand(UICommand.ClusterManager_Settings_Identify);

                         UIHelpers.UseWaitCursor(() =>
                                                 {
                                                     DoBusy(() =>
                                                            {
                                                                ExceptionHandler.ExecuteLogAndDisplayException(
                                                                    () =>
                                                                    {
                                                                        // The acoustic controller address alone identifies
                                                                        // the target for the cluster management call.
                                                                        var ipAddress = SelectedViewModels.Single().AcousticController_IP;
                                                                        _clusterManagement.IdentifyInstrument(ipAddress);
                                                                    }, _logger);
                                                            });
                                                 });
                     });
        }


        /// <summary>
        /// Closes the dialog.
        /// </summary>
        private void CloseDialog()
        {
            UILogger.LogCommand(UICommand.ClusterManager_Settings_Close);
            // Cancel from the base class closes the dialog; no group state is changed here.
            Cancel();
        }
    }
}
