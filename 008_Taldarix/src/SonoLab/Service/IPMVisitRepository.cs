/*
 * Declares a store for PM visits: next visit date, last reminder date, a skip-reminders flag, and
 * a read-only sequence of visits that grows through AddVisit.
 */
using System;
using System.Collections.Generic;

namespace Taldarix.SonoLab.Service
{
    public interface IPMVisitRepository
    {
        DateTime NextPMVisitDate { get; set; }

        DateTime LastPMReminderDate { get; set; }

        bool SkipRemainingPMReminders { get; set; }

        IEnumerable<PMVisit> Visits { get; }

        void AddVisit(PMVisit pmVisit);
    }
}
