/*
 * Holds one setting per weekday, indexed by DayOfWeek with Sunday at 0, and deep-copies each
 * setting when the schedule is copied.
 */
using System;
using System.Linq;

namespace Taldarix.SonoLab.Scheduler
{
    public class Schedule
    {
        public ScheduleSetting[] Settings { get; set; }

        public ScheduleSetting GetCurrentScheduleSetting()
        {
            return Settings[(int)DateTime.Now.DayOfWeek];
        }

        public Schedule Copy()
        {
            return new Schedule
            {
                Settings = Settings.Select(x => x.Copy()).ToArray()
            };
        }
    }
}
