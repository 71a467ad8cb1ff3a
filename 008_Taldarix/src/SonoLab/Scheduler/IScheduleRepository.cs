using System;
using Taldarix.Common.Database;

namespace Taldarix.SonoLab.Scheduler
{
    /// <summary>
    /// Provides access to the schedule to be accessed by the schedule view model or
    /// some other object created by prism.
    /// </summary>
    public interface IScheduleRepository
    {
        /// <summary>
        /// This is the schedule corresponding to the instrument (used when UseCommonSchedule is false) .
        ///	</summary>
        Schedule Schedule { get; }

        /// <summary>
        /// This is
        /// * db: TRUE ) use the schedule for the cluster (i.e., common to all cluster members).
        /// *    FALSE) use local schedule (i.e., unique to this instrument).
        /// </summary>
        bool UseCommonSchedule
        {
            get;
            set;
        }

        /// <summary>
        /// This is used to enable/disable the actual schedule.
        /// If the schedule is disabled then the schedule is ignored.
        /// 
        /// Enables/diables UseCommonSchedule					            
        /// db: TRUE  ) use the schedule for the cluster (i.e., common to all cluster members).
        /// *    FALSE ) use instrument's schedule  (i.e., unique to this instrument).						
        /// </summary>
        bool ScheduleIsEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// This is the last time that the instrument was ready.
        /// </summary>
        DateTime LastScheduleReadyDateTime
        {
            get;
            set;
        }

        /// <summary>
        /// This is the last time when the instrument's state changed from ready to off
        /// </summary>
        DateTime LastScheduleOffDateTime
        {
            get;
            set;
        }

        void SaveSchedule();

        /// <summary>
        /// If true, AutoFill may be performed periodically.
        ///
        /// If value is connected to a check box, changing the status of the check box saves the
        /// PeriodicFillIsEnabled value in the database.
        ///
        /// If you want the value to be changed but not saved in the database
        /// use m_ScheduleLocal.PeriodicFillIsEnabled.
        ///	</summary>
        bool PeriodicFillIsEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// The interval of time between potentail periodic fills.
        ///	</summary>
        TimeSpan PeriodicFillInterval
        {
            get;
            set;
        }

        /// <summary>
        /// The last time that a water level change was logged.
        /// </summary>
        DateTime LastWaterLevelChangeDateTime
        {
            get;
            set;
        }
        void ResetScheduleCaches();
    }
}
