/*
 * Dialog model for choosing the next preventive-maintenance date: it loads the date from the visit
 * repository, proposes a new one when that date is not in the future, validates edits through the
 * tagged parameter, and writes the date back only on OK.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Service;
using log4net;
using Prism.Commands;
using System;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class SetNextPMDateViewModel : DialogViewModelBase
    {
        private readonly static ILogger _logger = LoggerManager.GetLogger();

        private IPMVisitRepository _pmVisitRepository;
        private DateTime _nextPMVisitDate;
        private DateTime _initialNextPMVisitDate;
        [Parameter("Service.NextPMVisitDate")]
        public DateTime NextPMVisitDate
        {
            get { return _nextPMVisitDate; }
            set
            {
                // Runs only on a real change: clears the old error flag, re-validates through the
                // parameter tag and refreshes the OK button.
                if (SetProperty(ref _nextPMVisitDate, value))
                {
                    ValidationError = false;
                    ValidateParameter(value, nameof(NextPMVisitDate));
                    UpdateUI();
                }
            }
        }

        public DelegateCommand OKCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public SetNextPMDateViewModel(IPMVisitRepository pmPMVisitRepository)
        {
            _pmVisitRepository = pmPMVisitRepository;
            NextPMVisitDate = _pmVisitRepository.NextPMVisitDate;
            // The initial value is taken before the default below, so a proposed date already
            // counts as a change; e.g. a stored date from last month becomes today plus 365 days,
            // and OK is enabled at once.
            _initialNextPMVisitDate = NextPMVisitDate;

            if (NextPMVisitDate.Date <= DateTime.Today)
                NextPMVisitDate = DateTime.Today.AddDays(365);

            OKCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(OK, CanOK, _logger, false);
            CancelCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Cancel, _logger);
        }

        bool CanOK()
        {
            return (NextPMVisitDate != _initialNextPMVisitDate && IsNextPMVisitDateValid());
        }

        void OK()
        {
            UILogger.LogValue(UICommand.ManField_SetNextPMDate, NextPMVisitDate.ToLongDateTimeString());
            _pmVisitRepository.NextPMVisitDate = NextPMVisitDate;
            RequestClose();
        }

        protected override void UpdateUI()
        {
            // Null-conditional because the constructor's first assignment to NextPMVisitDate runs
            // before OKCommand exists.
            OKCommand?.RaiseCanExecuteChanged();
        }

        public override ParameterValidationResult ComputeParameterValidation(string tagName, object value)
        {
            if (tagName == "Service.NextPMVisitDate")
                return IsNextPMVisitDateValid() ? ParameterValidationResult.Success : ParameterValidationResult.Failure;
            else
                return base.ComputeParameterValidation(tagName, value);
        }

        /// <summary>
        /// Compared with the current time, so today's date at midnight already fails and only a
        /// later date passes.
        /// </summary>
        private bool IsNextPMVisitDateValid() => NextPMVisitDate > DateTime.Now;
    }
}
