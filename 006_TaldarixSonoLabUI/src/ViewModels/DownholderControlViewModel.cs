using System.Windows;
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
  /// <summary>
  /// View model class for the DownholderControl.<para />
  /// This utility will enable to open/close the downholder and see the
  /// plate presence, as a post-build used in association with a given instrument.
  /// </summary>
  public class DownholderControlViewModel : MethodDialogViewModelBase
  {
    #region Members

    private static readonly ILogger _logger = LoggerManager.GetLogger();

    private IInstrument _instrument;

    private string _openClosedStatus;
    private string _platePresenceStatus;

    #endregion Members

    #region Properties

    /// <summary>
    /// Gets/Sets the OpenClosedStatus.<para />
    /// </summary>
    public string OpenClosedStatus
    {
      get { return _openClosedStatus; }
      set { SetProperty(ref _openClosedStatus, value); }
    }

    /// <summary>
    /// Gets/Sets the PlatePresenceStatus.<para />
    /// </summary>
    public string PlatePresenceStatus
    {
      get { return _platePresenceStatus; }
      set { SetProperty(ref _platePresenceStatus, value); }
    }

    #endregion Properties

    #region Commands

    /// <summary>
    /// Gets the refresh command.
    /// </summary>
    public DelegateCommand RefreshCommand
    {
      get; private set;
    }


    /// <summary>
    /// Gets the open command.
    /// </summary>
    public DelegateCommand OpenDownholderCommand
    {
      get; private set;
    }

    /// <summary>
    /// Gets the close command.
    /// </summary>
    public DelegateCommand CloseDownholderCommand
    {
      get; private set;
    }

    #endregion Commands

    #region Constructor

    /// <summary>
    /// Constructs the DownholderControlViewModel.<para />
    /// </summary>
    /// <param name="instrument">Instrument</param>
    public DownholderControlViewModel(IInstrument instrument)
    {
      _instrument = instrument;

      RefreshCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Refresh, _logger);
      OpenDownholderCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(OpenDownholder, _logger);
      CloseDownholderCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(CloseDownholder, _logger);
    }

    #endregion Constructor

    #region Open/Close UI Commands

    /// <summary>
    /// Checks if the downholder is present.
    /// </summary>
    /// <returns>True if the downholder is present, false if it's not.</returns>
    public bool IsDownholderPresent()
    {
      return _instrument.DownholderIsPresent;
    }

    /// <summary>
    /// Override to make sure that we say the downholder is not present (because if we don't have the update loop running On because there's
    /// no cluster running, etc. we'll be saying yes all the way in.
    /// </summary>
    public override void Open()
    {
      if (CheckDownholderPresence())
      {
        RefreshImpl();
        base.Open();
      }
    }

    /// <summary>
    /// Opens the downholder.<para />
    /// </summary>
    private void OpenDownholder()
    {
      UILogger.LogCommand(UICommand.OpenDownholder);

      if (CheckDownholderPresence())
      {
        _instrument.DownholderControl = true;

        RefreshImpl();
      }
    }

    /// <summary>
    /// Closes the downholder.<para />
    /// </summary>
    private void CloseDownholder()
    {
      UILogger.LogCommand(UICommand.CloseDownholder);

      if (CheckDownholderPresence())
      {
        _instrument.DownholderControl = false;

        RefreshImpl();
      }
    }

    /// <summary>
    /// Refreshes, if possible, whether the downholder is in one state or not.
    /// </summary>
    private void Refresh()
    {
      UILogger.LogCommand(UICommand.RefreshDownholder);

      if (CheckDownholderPresence())
      {
        RefreshImpl();
      }
    }

    /// <summary>
    /// Refreshes the parameters normally refreshed by this class.<para />
    /// Doesn't check anything (CleanUp, etc.)
    /// </summary>
    private void RefreshImpl()
    {
      OpenClosedStatus = _instrument.DownholderControl ? "Open" : "Closed";

      PlatePresenceStatus = _instrument.DownholderIsPlatePresent ? "Plate Detected" : "No Plate Detected";
    }

    #endregion Open/Close UI Commands

    #region Private methods

    /// <summary>
    /// Checks if the downholder is present.
    /// </summary>
    /// <returns>True if present, false if not, in which case it also provides user feedback.</returns>
    private bool CheckDownholderPresence()
    {
      if (!IsDownholderPresent())
      {
        _logger.Info("Downholder not detected");
        StaticDialogBoxManager.ShowMessage("No downholder is detected", "No Downholder", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        return false;
      }

      return true;
    }

    #endregion Private methods
  }
}
