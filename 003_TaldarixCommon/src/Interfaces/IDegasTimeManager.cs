using System;

namespace Taldarix.Common.Interfaces
{
    public interface IDegasTimeManager
    {
        TimeSpan DegasTimeRemaining { get; }
    }
}
