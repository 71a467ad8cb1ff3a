/*
 * Stores preventive-maintenance scheduling data in a key-value repository. The next visit date,
 * the last reminder date and the skip-remaining flag go through write-through caches. The visit
 * list is read and written as one whole object on each call, and getters substitute defaults when
 * nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.Service
{
    public class PMVisitRepository : IPMVisitRepository
    {
        private IKeyValueRepository _keyValueRepository;
        IDateTimeService _dateTimeService;

       
        /// <summary>
        /// Each cache is bound to its own DatabaseKey when the repository is constructed.
        /// </summary>
        private DateTimeWriteThroughCache _nextPMVisitDateCache;
        private DateTimeWriteThroughCache _lastPMReminderDateCache;
        private BoolWriteThroughCache _skipRemainingPMRemindersCache;

        public PMVisitRepository(IKeyValueRepository keyValueRepository, IDateTimeService dateTimeService)
        {
            _keyValueRepository = keyValueRepository;
            _dateTimeService = dateTimeService;
            _nextPMVisitDateCache = new DateTimeWriteThroughCache(_keyValueRepository, DatabaseKey.NextPMVisitDate);
            _lastPMReminderDateCache = new DateTimeWriteThroughCache(_keyValueRepository, DatabaseKey.LastPMReminderDate);
            _skipRemainingPMRemindersCache = new BoolWriteThroughCache(_keyValueRepository, DatabaseKey.SkipRemainingPMReminders);
        }

        public DateTime NextPMVisitDate
        {
            // An unset value makes the next visit count as due today. The setter keeps only the
            // date part and drops the time of day.
            get => _nextPMVisitDateCache.Value ?? _dateTimeService.Today;
            set => _nextPMVisitDateCache.Value = value.Date;
        }

        public DateTime LastPMReminderDate
        {
            // An unset value falls back to the date service's MinValue. The setter stores only the
            // date part.
            get => _lastPMReminderDateCache.Value ?? _dateTimeService.MinValue;
            set => _lastPMReminderDateCache.Value = value.Date;
        }

        public bool SkipRemainingPMReminders
        {
            // An unset value defaults to false.
            get => _skipRemainingPMRemindersCache.Value ?? false;
            set => _skipRemainingPMRemindersCache.Value = value;
        }

        public IEnumerable<PMVisit> Visits
        {
            get
            {
                // Read from the store on every access. A missing key or a stored null both give an
                // empty sequence rather than null.
                List<PMVisit> visits = _keyValueRepository.GetObjectValue<List<PMVisit>>(DatabaseKey.PMVisits, out bool found);
                return (!found || visits == null) ? Enumerable.Empty<PMVisit>() : visits;
            }
        }
        /// <summary>
        /// Rewrites the whole list: it loads the stored list or starts a new one, appends the visit
        /// without checking for duplicates, and writes the full list back.
        /// </summary>
        public void AddVisit(PMVisit pmVisit)
        {
            List<PMVisit> visits = _keyValueRepository.GetObjectValue<List<PMVisit>>(DatabaseKey.PMVisits, out bool found);

            if(!found || visits == null)
            {
                visits = new List<PMVisit>();
            }

            visits.Add(pmVisit);

            _keyValueRepository.SetValue(DatabaseKey.PMVisits, visits);
        }
    }
}
