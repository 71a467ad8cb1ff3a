/*
 * A dialog view model that renames one cluster instrument and shows its type, controller addresses
 * and API port alongside the name. InitializeRename must run first: it records the original name
 * and fills the fields from the repository, and CanRename compares against that original. Rename
 * is enabled only for a valid, changed name while no work is running. Confirming runs the rename
 * on a background task under the busy state and closes the dialog only when the cluster call
 * succeeds.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Cluster;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class RenameInstrumentViewModel : DialogViewModelBase
    {
        IClusterManagement _clusterManagement;
        IClusterRepository _clusterRepository;
        string originalInstrumentName;
        string _instrumentName;
        InstrumentType _instrumentType;
        string _acousticController_IP;
        string _motionController_IP;
        string _rfidController_IP;
        string _api_Port;
        readonly ILogger _logger = LoggerManager.GetLogger();

        public RenameInstrumentViewModel(IClusterManagement clusterManagement, IClusterRepository clusterRepository)
        {
            this._clusterManagement = clusterManagement;
            this._clusterRepository = clusterRepository;
            // Rename depends on CanRename; Cancel is enabled whenever the view model is not busy.
            RenameCommand = new DelegateCommand(RenameInstrument, CanRename);
            CancelCommand = new DelegateCommand(CancelRename, () => { return !IsBusy; });
        }

        public override string ComputePromptMessage(ITagInformation tagInfo)
        {
            return base.ComputePromptMessage(tagInfo);
        }

        private bool CanRename()
        {
            // A name that differs only in letter case counts as unchanged, so "Lab1" renamed to
            // "lab1" stays disabled. This needs originalInstrumentName set by InitializeRename, or
            // Equals is called on null.
            return (!this.ValidationError && FileSystemHelpers.IsValidFileName(InstrumentName) &&
                !originalInstrumentName.Equals(InstrumentName, StringComparison.OrdinalIgnoreCase) && !IsBusy);
        }

        protected override void UpdateUI()
        {
            // Both commands read IsBusy, so their enabled state is re-queried here.
            RenameCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
        }

        public void InitializeRename(string instrumentName)
        {
            originalInstrumentName = instrumentName;
            // The found instrument's properties are copied into the bound fields, so edits here
            // never touch the repository object directly.
            var i = _clusterRepository.FindInstrument(instrumentName);
            InstrumentName = i.Name;
            InstrumentType = i.InstrumentType;
            AcousticController_IP = i.AcousticController_IP;
            MotionController_IP = i.MotionController_IP;
            RFIDController_IP = i.RFIDController_IP;
            API_Port = i.API_Port;
        }

        [Parameter("ClusterInstrument.InstrumentName")]

        public string InstrumentName
        {
            get => _instrumentName;
            set
            {
                // Any exception in the setter is logged and displayed instead of propagating to
                // the binding.
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    // Trimming before the comparison means " Lab2 " and "Lab2" are the same value
                    // and raise no change.
                    value = value.TrimIfNotNull();

                    if (value != _instrumentName)
                    {
                        SetProperty(ref _instrumentName, value);
                        ValidateParameter(value);
                        // CanRename depends on the name and on the validation result, so the
                        // command is re-queried after validating.
                        RenameCommand.RaiseCanExecuteChanged();
                    }
                }, _logger);
            }
        }

        public bool InstrumentTypeVisible
        {
            // Visibility follows a configuration flag rather than any state held by this view
            // model.
            get => InstrumentConfiguration.Taldarix_IncludeML230InCluster;
        }

        public InstrumentType InstrumentType
        {
            get => _instrumentType;
            set => SetProperty(ref _instrumentType, value);
        }

        public string AcousticController_IP
        {
            get => _acousticController_IP;
            set => SetProperty(ref _acousticController_IP, value);
        }

        public string MotionController_IP
        {
            get => _motionController_IP;
            set => SetProperty(ref _motionController_IP, value);
        }

        public string RFIDController_IP
        {
            get => _rfidController_IP;
            set => SetProperty(ref _rfidController_IP, value);
        }

        public string API_Port
        {
            get => _api_Port;
            set => SetProperty(ref _api_Port, value);
        }

        public DelegateCommand RenameCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        private void RenameInstrument()
        {
            UILogger.LogDictionary(UICommand.ClusterManager_RenameInstrument_Rename, new Dictionary<string, object>() { { "Old Name Type", originalInstrumentName }, { "New Name", InstrumentName } });
            MessageBoxResult result = MessageBoxResult.Yes;
            // The rename proceeds only if the user answers Yes; any other answer just logs the
            // cancellation.
            result = StaticDialogBoxManager.ShowMessage(
                "Do you want to rename this instrument from '" + originalInstrumentName + "' to " + InstrumentName + "?", "Rename Instrument?",
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // The cluster call runs off the calling thread, under the wait cursor and DoBusy,
                // which keeps both commands disabled while it runs.
                System.Threading.Tasks.Task.Run(() =>
                {
                    bool renamed = false;
                    UIHelpers.UseWaitCursor(() =>
                    {
                        DoBusy(
                            () =>
                            {
                                try
                                {
                                    _logger.Info($"Renaming instrument {originalInstrumentName} to {InstrumentName}");
                                    _clusterManagement.RenameInstrument(originalInstrumentName, InstrumentName);
                                    renamed = true;
                                }
                                catch (Exception ex)
                                {
                                    // On failure the error is shown and renamed stays false, so
                                    // the dialog remains open for another attempt.
                                    string message = $"\nError renaming {InstrumentName}\n" + ex.Message;
                                    StaticDialogBoxManager.ShowMessage(message, "Cannot Rename Instrument");
                                }
                            });
                    });
                    if (renamed)
                    {
                        // The dialog closes with a positive result only after RenameInstrument
                        // returned without throwing.
                        DialogResult = true;
                        this.RequestClose();
                    }
                });
            } else
            {
                _logger.Info("Renaming instrument canceled");
            }
        }

        private void CancelRename()
        {
            UILogger.LogCommand(UICommand.ClusterManager_RenameInstrument_Cancel);
            // Cancel comes from the base class; the command is logged before the dialog is
            // dismissed.
            Cancel();
        }
    }
};
