/*
 * Backs the dialog that adds one new instrument to the group from a name and a type. The name
 * setter trims and validates the input, then refreshes the Add command, which is enabled only when
 * validation passes, the name is a valid file name and nothing is busy. Adding checks the group
 * size against the configured maximum at click time, then asks for confirmation and calls the
 * cluster management on a background task. Progress is appended to StatusMessage both directly and
 * from ClusterInstrumentMessageChanged events, and the name is cleared afterwards whether the add
 * succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Cluster;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class AddInstrumentViewModel : DialogViewModelBase
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();

        private IClusterManagement _clusterManagement;
        private IClusterRepository _clusterRepository;
        private string _instrumentName;
        /// <summary>
        /// The only two types offered; the constructor selects the first one as the default.
        /// </summary>
        private List<InstrumentType> _instrumentTypes = new List<InstrumentType>() {
            Common.Interfaces.InstrumentType.R230, 
            Common.Interfaces.InstrumentType.LE220P
        };
        private InstrumentType _selectedInstrumentType;
        private string _statusMessage;

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override string ComputePromptMessage(ITagInformation tagInfo)
        {
            return base.ComputePromptMessage(tagInfo);
        }

        [Parameter("ClusterInstrument.InstrumentName")]
        public string InstrumentName
        {
            get => _instrumentName;
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(
                    () =>
                    {
                        // Trimmed before it is stored and validated, so " Rig1 " is kept, checked
                        // and added as "Rig1".
                        value = value.TrimIfNotNull();
                        SetProperty(ref _instrumentName, value);
                        // Validation runs before the command refresh, so CanAdd sees the
                        // ValidationError produced by this value.
                        ValidateParameter(value);

                        AddInstrumentCommand.RaiseCanExecuteChanged();
                    }, _logger);
            }
        }

        public bool InstrumentTypeVisible => InstrumentConfiguration.Taldarix_IncludeML230InCluster;

        public List<InstrumentType> InstrumentTypes
        {
            get { return _instrumentTypes; }
            set { SetProperty(ref _instrumentTypes, value); }
        }

        public InstrumentType SelectedInstrumentType
        {
            get { return _selectedInstrumentType; }
            set
            {
                SetProperty(ref _selectedInstrumentType, value);
            }
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        public ClusterInstrument NewClusterInstrument { get; set; }

        public DelegateCommand AddInstrumentCommand { get; set; }

        public DelegateCommand CloseCommand { get; set; }


        public AddInstrumentViewModel(IClusterManagement clusterManagement, IClusterRepository clusterRepository)
        {
            _clusterManagement = clusterManagement;
            _clusterRepository = clusterRepository;

            AddInstrumentCommand = new DelegateCommand(AddInstrument, CanAdd);
            // Close is disabled while an add is in progress, so the dialog cannot be dismissed
            // mid-operation.
            CloseCommand = new DelegateCommand(CloseDialog, () => { return !IsBusy; });

            SelectedInstrumentType = Common.Interfaces.InstrumentType.R230;

            // Each published message is appended rather than replacing the text, so the log
            // accumulates until CloseDialog clears it.
            _eventAggregator.GetEvent<Common.Events.ClusterInstrumentMessageChanged>().Subscribe(
                (string statusMessage) => StatusMessage += statusMessage);
        }

        /// <summary>
        /// Determines whether this instance can add the current instrument name.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can add the current instrument name; otherwise, <c>false</c>.
        /// </returns>
        private bool CanAdd()
        {
            // All three conditions must hold. A name that passes validation but is not a valid
            // file name keeps Add disabled, as does any name while IsBusy is true.
            return !ValidationError && FileSystemHelpers.IsValidFileName(InstrumentName) && !IsBusy;
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        protected override void UpdateUI()
        {
            AddInstrumentCommand.RaiseCanExecuteChanged();
            CloseCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Adds the instrument.
        /// </summary>
        private void AddInstrument()
        {
            // Counted on the calling thread at click time. With a maximum of 4 and 4 instruments
            // present, 4 < 4 is false and only the warning is shown.
            if (_clusterRepository.ClusterInstruments.Count() < InstrumentConfiguration.Cluster_MaxNumberOfInstruments)
            {
                Task.Run(() =>
                         {
                             UILogger.LogValue(UICommand.ClusterManager_AddInstrument_Add, InstrumentName);

                             var msg = "Adding new instrument " + InstrumentName + " to the cluster." +
                                       "\n\nThis operation will take a few minutes and cannot be interupted.";
                             // Only Cancel aborts; OK, or any other result, goes on to add.
                             if (MessageBoxResult.Cancel == StaticDialogBoxManager.ShowMessage(msg, "Add Instrument", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk))
                             {
                                 _logger.Info("Add instrument canceled");
                             }
                             else
                             {

                                 UIHelpers.UseWaitCursor(() =>
                                                         {
                                                             DoBusy(() =>
                                                                    {
                                                                        try
                                                                        {
                                                                            _logger.Info("Adding instrument " + InstrumentName + " to the cluster");
                                                                            // The trimmed name and the selected type are the
                                                                            // only inputs to the add.
                                                                            _clusterManagement.AddInstrument(InstrumentName, SelectedInstrumentType);

                                                                            // Appended, so earlier results and event messages
                                                                            // stay visible above this line.
                                                                            StatusMessage += "\nInstrument " + InstrumentName + " has been successfully added to the cluster\n\n";
                                                                        }
                                                                        catch (Exception exception)
                                                                        {
                                                                            // Reuses msg so the same text goes to the message
                                                                            // box, the error log and the status area.
                                                                            msg = "Failed to add a new instrument to the cluster" + Environment.NewLine + exception.Message;
                                                                            StaticDialogBoxManager.ShowMessage(msg, "Cannot Add New Instrument",
                                                                                MessageBoxButton.OK, MessageBoxImage.Error);
                                                                            _logger.Error(msg);

                                                                            StatusMessage += Environment.NewLine + msg;
                                                                        }
                                                                        finally
                                                                        {
                                                                            // Runs after both success and failure. It goes
                                                                            // through the setter, so the empty name is
                                                                            // revalidated and Add is refreshed.
                                                                            InstrumentName = string.Empty;
                                                                        }
                                                                    });
                                                         });
                             }
                         });
            }
            else
            {
                // THEN we cannot add more instruments !!!
                StaticDialogBoxManager.ShowMessage($"The cluster already contains the maximum allowed number of instruments ({InstrumentConfiguration.Cluster_MaxNumberOfInstruments})",
                    "Cannot Add Instrument to Cluster", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        private void CloseDialog()
        {
            UILogger.LogCommand(UICommand.ClusterManager_AddInstrument_Close);
            InstrumentName = string.Empty;
            // Both the name and the status text are cleared before closing, so this instance keeps
            // no text from the finished session.
            StatusMessage = string.Empty;
            Cancel();
        }
    }
}
