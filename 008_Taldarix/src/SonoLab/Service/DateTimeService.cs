using System;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.Service
{
    public class DateTimeService : IDateTimeService
    {
        public DateTime Today => DateTime.Today;
        public DateTime MinValue => DateTime.MinValue;
        public DateTime MaxValue => DateTime.MaxValue;
    }
}
