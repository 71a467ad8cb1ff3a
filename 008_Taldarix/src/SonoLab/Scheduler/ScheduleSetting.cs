/*
 * Holds one weekday's schedule: ready and off times with their enable flags, a method name and a
 * periodic-fill flag. It can check whether the ready and off times are far enough apart, copy
 * itself, and compare only its ready fields or only its off fields with another setting.
 */
using System;

namespace Taldarix.SonoLab.Scheduler
{
  public class ScheduleSetting
  {
    public static readonly TimeSpan MIN_TIME_BETWEEN_READY_AND_OFF = new TimeSpan(hours: 1, minutes: 0, seconds: 0);

    public DayOfWeek DayOfTheWeek { get; set; }

    public bool ReadyEnabled { get; set; }
    public bool OffEnabled { get; set; }

    public TimeSpan ReadyTime { get; set; }

    public TimeSpan OffTime { get; set; }

    public string MethodName { get; set; }

    public bool EnablePeriodicFill { get; set; }

    public bool ReadyAndOffTimesAreInvalid
    {
      get
      {
        if (ReadyEnabled && OffEnabled)
          return OffTime - ReadyTime < MIN_TIME_BETWEEN_READY_AND_OFF;
        else
          return false;
      }
    }

    public ScheduleSetting Copy()
    {
      // A memberwise clone is a complete copy here, because every member is a value type or a
      // string.
      return (ScheduleSetting)this.MemberwiseClone();
    }

    public bool ReadyEquals(ScheduleSetting that)
    {
      if (that == null) throw new ArgumentNullException("that");
      return this.ReadyEnabled == that.ReadyEnabled &&
             this.ReadyTime == that.ReadyTime &&
             this.MethodName == that.MethodName &&
             this.EnablePeriodicFill == that.EnablePeriodicFill;
    }

    public bool OffEquals(ScheduleSetting that)
    {
      if (that == null) throw new ArgumentNullException("that");
      return this.OffEnabled == that.OffEnabled &&
             this.OffTime == that.OffTime;
    }
  }
}
