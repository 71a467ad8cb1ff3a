using System.Threading.Tasks;
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.UI.Utilities;
using Taldarix.SonoLab.UI.Utilities.ImportExportFiles;

namespace Taldarix.SonoLab.UI.ViewModels
{
  /// <summary>
  /// View model for the Cluster Manager Utilities menu.
  /// </summary>
  public class ClusterManagerUtilitiesMenuViewModel : DialogViewModelBase
  {
    #region Members

    private static readonly ILogger _logger = LoggerManager.GetLogger();

    private IDialogBoxManager _dialogBoxManager;
    private ExportWizardViewModel _exportWizardViewModel;
    private ImportWizardViewModel _importWizardViewModel;

    #endregion Members

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ClusterManagerUtilitiesMenuViewModel" /> class.
    /// </summary>
    /// <param name="dialogBoxManager">Dialog box manager instance.</param>
    /// <param name="exportWizardViewModel">Export Wizard instance.</param>
    /// <param name="importWizardViewModel">Import Wizard instance.</param>
    public ClusterManagerUtilitiesMenuViewModel(
      IDialogBoxManager dialogBoxManager,
      ExportWizardViewModel exportWizardViewModel,
      ImportWizardViewModel importWizardViewModel)
    {
      _exportWizardViewModel = exportWizardViewModel;
      _importWizardViewModel = importWizardViewModel;

      ExportFilesCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(
        ExportFiles,
        () => CanUseUtilities,
        _logger,
        false);
      ImportFilesCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(
        ImportFiles,
        () => CanUseUtilities,
        _logger,
        false);
      CloseCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Cancel, _logger);

      _dialogBoxManager = dialogBoxManager;
    }

    #endregion Constructor

    #region Properties

    /// <summary>
    /// Gets a value indicating whether utilities can be opened. <para />
    /// </summary>
    public bool CanUseUtilities => true;

    #endregion Properties

    #region Commands

    /// <summary>
    /// Gets the export files command.
    /// </summary>
    public DelegateCommand ExportFilesCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the import files command.
    /// </summary>
    public DelegateCommand ImportFilesCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the close command.
    /// </summary>
    public DelegateCommand CloseCommand
    {
      get;
      private set;
    }

    #endregion Commands

    #region DelegateCommand methods

    /// <summary>
    /// Opens the export wizard window.<para />
    /// </summary>
    private void ExportFiles()
    {
      UILogger.LogCommand(UICommand.ClusterManager_OpenExportFiles);

      // Success always as the only thing delayed is modal dialog stuff, so much more likely to have closed the utilities menu down otherwise than not success
      DialogResult = true;

      RequestClose();

      Task.Run(() =>
      {
        UIHelpers.Invoke(() =>
        {
          UIHelpers.UseWaitCursor(() => _exportWizardViewModel.Initialize());
          _dialogBoxManager.ShowDialog(_exportWizardViewModel);
        });
      });
    }

    /// <summary>
    /// Opens the import wizard window.<para />
    /// </summary>
    private void ImportFiles()
    {
      UILogger.LogCommand(UICommand.ClusterManager_OpenImportFiles);

      // Success always as the only thing delayed is modal dialog stuff, so much more likely to have closed the utilities menu down otherwise than not success
      DialogResult = true;

      RequestClose();

      Task.Run(() =>
      {
        UIHelpers.Invoke(() =>
        {
          UIHelpers.UseWaitCursor(() => _importWizardViewModel.Initialize());
          _dialogBoxManager.ShowDialog(_importWizardViewModel);
        });
      });
    }

    #endregion DelegateCommand methods
  }
}
