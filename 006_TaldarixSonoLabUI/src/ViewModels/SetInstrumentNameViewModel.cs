/*
 * Dialog that collects a name and a type for a discovered instrument before it is added to the
 * cluster. The name setter trims the input, validates it against the
 * ClusterInstrument.InstrumentName parameter and re-queries OK, which also requires a valid file
 * name. OK succeeds only when the repository has no instrument with that name. It then sets
 * DialogResult to true and requests close, and the caller reads InstrumentName and
 * SelectedInstrumentType afterwards.
 */
using System.Collections.Generic;
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Cluster;
using Prism.Commands;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class SetInstrumentNameViewModel : DialogViewModelBase
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();
        private IClusterRepository _clusterRepository;
        /// <summary>
        /// Only these two types are offered. SelectedInstrumentType starts as R230 and is read by
        /// the adding code even when InstrumentTypeVisible hides the choice.
        /// </summary>
        private List<InstrumentType> _instrumentTypes = new List<InstrumentType> { InstrumentType.R230, InstrumentType.LE220P };
        private string _instrumentName;
        private InstrumentType _selectedInstrumentType;

        public override string ComputePromptMessage(ITagInformation tagInfo)
        {
            return base.ComputePromptMessage(tagInfo);
        }

        [Common.Parameter("ClusterInstrument.InstrumentName")]
        public string InstrumentName
        {
            get => _instrumentName;
            set
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    // Trimming happens before storing and validating, so "  Alpha " is stored and
                    // checked as "Alpha".
                    value = value.TrimIfNotNull();
                    SetProperty(ref _instrumentName, value);
                    ValidateParameter(value, nameof(InstrumentName));
                    // OK's enabled state depends on the name, so it is re-queried on every change.
                    OKCommand.RaiseCanExecuteChanged();
                }, _logger);
            }
        }

        public bool InstrumentTypeVisible
        {
            get
            {
                return InstrumentConfiguration.Taldarix_IncludeML230InCluster;
            }
        }

        public List<InstrumentType> InstrumentTypes
        {
            get
            {
                return _instrumentTypes;
            }

            set
            {
                SetProperty(ref _instrumentTypes, value);
            }
        }

        public InstrumentType SelectedInstrumentType
        {
            get
            {
                return _selectedInstrumentType;
            }

            set
            {
                SetProperty(ref _selectedInstrumentType, value);
            }
        }

        public DelegateCommand OKCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        public SetInstrumentNameViewModel (IClusterRepository clusterRepository)
        {
            _clusterRepository = clusterRepository;
            
            // OKCommand must exist before InstrumentName is assigned below, because the setter
            // calls OKCommand.RaiseCanExecuteChanged.
            OKCommand = new DelegateCommand(SetNameAndType, NameIsValid);
            CancelCommand = new DelegateCommand(CloseDialog);

            InstrumentName = string.Empty;
            SelectedInstrumentType = InstrumentType.R230;
        }

        private bool NameIsValid()
        {
            // Both the parameter validation result and the file-name check must pass; either one
            // failing disables OK.
            return !ValidationError && Common.FileSystem.FileSystemHelpers.IsValidFileName(InstrumentName);
        }

        private void SetNameAndType()
        {
            UILogger.LogCommand(UICommand.ClusterManager_SetName_OK);

            // A null result means no cluster instrument has this name. Otherwise the error is
            // shown and the dialog stays open for another name.
            if (null == _clusterRepository.FindInstrument(InstrumentName))
            {
                _logger.Info("Discovered instrument name set to " + InstrumentName + " and instrument type set to " + SelectedInstrumentType.ToDescription());
                DialogResult = true;
                RequestClose();
            }
            else
                {
                    StaticDialogBoxManager.ShowMessage("Instrument name " + InstrumentName + " already exists in the cluster.",
                                                            "Cannot Add Instrument to Cluster",
                                                            MessageBoxButton.OK,
                                                            MessageBoxImage.Error);
            }
        }

        private void CloseDialog()
        {
            UILogger.LogCommand(UICommand.ClusterManager_SetName_Cancel);
            Cancel();
        }
    }
}
