using System;
using System.Linq;
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.Service
{
    // Class is responsible for determining if PM reminder should be shown
    public class PMReminderManager
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private const int DAYS_PER_WEEK = 7;

        private IPMVisitRepository _pmVisitRepository;
        private IDialogBoxManager _dialogBoxManager;
        private IDateTimeService _dateTimeService;

        public PMReminderManager(IPMVisitRepository pmVisitRepository, IDialogBoxManager dialogBoxManager, IDateTimeService dateTimeService)
        {
            _pmVisitRepository = pmVisitRepository;
            _dialogBoxManager = dialogBoxManager;
            _dateTimeService = dateTimeService;
        }

        // Method decides if PM reminder should be displayed, and displays it.
        public void TryDisplayPMReminder()
        {
            if (!InstrumentConfiguration.Service_ShowPMReminders)
                return;

            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                DateTime nextPMVisitDate = _pmVisitRepository.NextPMVisitDate;
                DateTime firstReminderDate = nextPMVisitDate - new TimeSpan(InstrumentConfiguration.Service_NumberOfWeeksBeforeFirstPMReminder * DAYS_PER_WEEK, 0, 0, 0);
                DateTime todayDate = _dateTimeService.Today;

                // If not near the next PM yet, no need to proceed further, but remember to clear SkipRemainingPMReminders so we can display them when we come near.
                if (todayDate < firstReminderDate)
                {
                    ClearSkipRemainingPMReminders();
                    return;
                }

                DateTime lastReminderDate = _pmVisitRepository.LastPMReminderDate;

                // Handle the case of receiving a new NextPMVisitDate AFTER reminder was displayed.
                // We need to make sure to display reminders for the new PM visit, and not rely on the reminder displayed for the previous one.
                if (lastReminderDate < firstReminderDate)
                {
                    lastReminderDate = _dateTimeService.MaxValue;
                }

                // If requested to not show remaining reminders, no need to check further
                if (_pmVisitRepository.SkipRemainingPMReminders)
                    return;

                DateTime? previousReminderDate = _dateTimeService.MinValue; // For admittedly corner case of firstReminderDate set before today

                // Iterate over weeks until and including today
                for (int reminderWeekNumber = 1; reminderWeekNumber <= InstrumentConfiguration.Service_NumberOfWeeklyPMReminders; reminderWeekNumber++)
                {
                    DateTime weeklyReminderDate = firstReminderDate + new TimeSpan(DAYS_PER_WEEK * reminderWeekNumber, 0, 0, 0);

                    // Is today before or on this week's bucket?
                    if (todayDate < weeklyReminderDate)
                    {
                        // Reminder was already displayed for this week's bucket (including just now); no need to do anything:
                        if(lastReminderDate < weeklyReminderDate && lastReminderDate >= previousReminderDate)
                            return;

                        // No reminder was displayed for this week's bucket; display reminder:
                        DisplayPMReminder(reminderWeekNumber);
                        return;
                    }

                    previousReminderDate = weeklyReminderDate;
                }
            }, _logger, "SonoLab Error", LogAction.Error);
        }

        // Displays a PM reminder. The content and style depends if this is the first or a follow-up reminder.
        private void DisplayPMReminder(int reminderWeekNumber)
        {
            string lastMaintenanceInfo = "";
            var pmVisitsEnumerable = _pmVisitRepository.Visits;
            if (pmVisitsEnumerable.Any())
            {
                DateTime mostRecentDate = pmVisitsEnumerable.Max(pmVisit => pmVisit.Date);
                lastMaintenanceInfo = $"\n\nThe most recent preventative maintenance was on {mostRecentDate.ToShortDateString()}";
            }

            string message = $"Preventative Maintenance is recommended.\n\nContact your local Taldarix support team for assistance,\nor email {InstrumentConfiguration.Taldarix_SupportEmailAddress} for more information.{lastMaintenanceInfo}\n\nYou can continue normal operation.";

            if (reminderWeekNumber == 1)
            {
                _dialogBoxManager.ShowMessage(message, "Preventative Maintenance Reminder", MessageBoxButton.OK, MessageBoxImage.Information);
                _logger.Info("PM Reminder was displayed: " + message);
                ClearSkipRemainingPMReminders(); // "Apply to Remaining" checkbox is not available for the first reminder. Clear the flag in case it was mistakenly left open.
            }
            else
            {
                bool applyToRemaining;
                _dialogBoxManager.ShowMessageWithApplyToAll(
                    message,
                    out applyToRemaining,
                    "Preventative Maintenance Reminder",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information,
                    applyToAllText: "Stop showing reminders for this preventative maintenance"
                    );

                if (applyToRemaining)
                {
                    _pmVisitRepository.SkipRemainingPMReminders = true;
                }
                _logger.Info($"PM Reminder was displayed: {message}, SkipRemainingPMReminders: {_pmVisitRepository.SkipRemainingPMReminders}");
            }

            _pmVisitRepository.LastPMReminderDate = _dateTimeService.Today;
        }
        private void ClearSkipRemainingPMReminders()
        {
            if (_pmVisitRepository.SkipRemainingPMReminders)
            {
                _logger.Info("Clearing SkipRemainingPMReminders");
                _pmVisitRepository.SkipRemainingPMReminders = false;
            }
        }
    }
}
