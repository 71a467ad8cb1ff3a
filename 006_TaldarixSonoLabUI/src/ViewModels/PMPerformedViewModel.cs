using System;
using System.Windows.Controls;
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Service;

namespace Taldarix.SonoLab.UI.ViewModels
{
  /// <summary>
  /// View model class for the performed PM Visit dialog.
  /// </summary>
  public class PMPerformedViewModel : DialogViewModelBase
  {
    private static readonly ILogger _logger = LoggerManager.GetLogger();

    private IPMVisitRepository _pmVisitRepository;
    private DateTime _currentPMVisitDate;
    private DateTime _nextPMVisitDate;
    private string _notes;

    #region Properties

    /// <summary>
    /// Gets/Sets the current PM Visit Date.<para />
    /// This is called when the current PM visit date is first shown, and
    /// will be used as the visit date for the PM visit log event.
    /// Will also compute Is next PM Visit Date valid as the two dates should not
    /// be the same day.
    /// </summary>
    public DateTime CurrentPMVisitDate
    {
      get { return _currentPMVisitDate; }
      set
      {
        SetProperty(ref _currentPMVisitDate, value);

        if (NextPMVisitDate != DateTime.MinValue)
        {
          // in order to revalidate next PM visit date.
          NextPMVisitDate = NextPMVisitDate;
        }

        UpdateUI();
      }
    }

    /// <summary>
    /// Gets/Sets the Next PM Visit Date.<para />
    /// This is called when the next PM visit date is first shown, so that
    /// we can run it through validation as it is initially set.
    /// </summary>
    [Parameter("Service.NextPMVisitDate")]
    public DateTime NextPMVisitDate
    {
      get { return _nextPMVisitDate; }
      set
      {
        SetProperty(ref _nextPMVisitDate, value);

        ValidationError = false; // We want to force a check again (handles case where values are set externally)

        ValidateParameter(value);

        UpdateUI();
      }
    }

    /// <summary>
    /// Gets whether the PM Reminder is On or Off.<para />
    /// Used to compute if next PM Visit Date is valid.
    /// </summary>
    public bool IsPMReminderOn { get; private set; }

    /// <summary>
    /// Gets/Sets the Notes for PM Visit log event.
    /// </summary>
    public string Notes
    {
      get { return _notes; }
      set { SetProperty(ref _notes, value); }
    }

    #endregion Properties

    #region Commands

    /// <summary>
    /// Gets the OK command.
    /// </summary>
    public DelegateCommand OKCommand { get; private set; }

    /// <summary>
    /// Gets the Cancel command.
    /// </summary>
    public DelegateCommand CancelCommand { get; private set; }

    #endregion Commands

    /// <summary>
    /// Initializes a new instance of the Performed PM Visit dialog view model.
    /// </summary>
    /// <param name="pmVisitRepository"><see cref="IPMVisitRepository"/></param>
    /// <param name="isPMReminderOn">True if the PM Reminder is On, False if it's Off</param>
    public PMPerformedViewModel(IPMVisitRepository pmVisitRepository, bool isPMReminderOn)
    {
      _pmVisitRepository = pmVisitRepository;

      IsPMReminderOn = isPMReminderOn;

      CurrentPMVisitDate = DateTime.Now;
      NextPMVisitDate = _pmVisitRepository.NextPMVisitDate;

      if (NextPMVisitDate.Date <= DateTime.Today)
      {
        NextPMVisitDate = DateTime.Today.AddDays(365);
      }

      OKCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(OK, CanOK, _logger);

      CancelCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Cancel, _logger);
    }

    #region DelegateCommands

    private bool CanOK()
    {
      return IsNextPMVisitDateValid();
    }

    private void OK()
    {
      UILogger.LogValue(UICommand.ManField_PMVisitPerformed, CurrentPMVisitDate.ToLongDateTimeString());

      _pmVisitRepository.NextPMVisitDate = NextPMVisitDate;

      _pmVisitRepository.AddVisit(new PMVisit { Date = CurrentPMVisitDate, Notes = Notes });

      RequestClose();
    }

    #endregion DelegateCommands

    #region Private methods

    /// <summary>
    /// Updates the UI.<para />
    /// Shouldn't be necessary, but we have to force it, because during the validation callback,
    /// it doesn't seem to ask the parameter for its value once the validation succeed (for the very first run).
    /// </summary>
    protected override void UpdateUI()
    {
      OKCommand?.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Computes the ParametervValidation.<para />
    /// </summary>
    /// <param name="tagName">TagName</param>
    /// <param name="value">Value</param>
    /// <returns>ParameterValidationResult if the parameter validates.</returns>
    public override ParameterValidationResult ComputeParameterValidation(string tagName, object value)
    {
      if (tagName == "Service.NextPMVisitDate")
      {
        return IsNextPMVisitDateValid() ? ParameterValidationResult.Success : ParameterValidationResult.Failure;
      }
      
      return base.ComputeParameterValidation(tagName, value);
    }

    /// <summary>
    /// Determines if the next PM Visit Date is valid given the current
    /// PM Reminder setting.
    /// </summary>
    /// <returns>True if valid, false if invalid.</returns>
    private bool IsNextPMVisitDateValid()
    {
      // Date only checked if PM Reminder is On
      return !IsPMReminderOn || NextPMVisitDate.Date > CurrentPMVisitDate.Date;
    }

    #endregion Private methods
  }
}
