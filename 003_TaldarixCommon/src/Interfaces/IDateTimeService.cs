using System;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The clock, behind an interface so that date rules can be checked against another date.
    /// </summary>
    public interface IDateTimeService
    {
        DateTime Today { get; }
        DateTime MinValue { get; }
        DateTime MaxValue { get; }
    }
}
