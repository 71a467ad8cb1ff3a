/*
 * Implements the degas pump monitor with fixed answers: the water-level setter discards its value,
 * running is always allowed, the pump is never out of bath, and purging always throws.
 */
using System;
using System.Threading.Tasks;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.Scheduler
{
    public class DegasPumpMonitor : IDegasPumpMonitor
    {
        public bool MonitorWaterLevel { set { } }

        public bool CanRunDegasPump { get { return (true); } }

        public bool IsDegasPumpOutOfBath()
        {
            return false;
        }

        public async Task<bool> PurgeDegasPumpLine()
        {
            throw new NotSupportedException("Purge is only supported for 220 instruments");
        }
    }
}
