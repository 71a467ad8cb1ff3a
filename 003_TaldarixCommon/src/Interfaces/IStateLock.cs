using System;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The lock that guards the instrument's shared state (Taldarix.Common.StateLock).
    /// </summary>
    public interface IStateLock
    {
        void ExecuteLocked(string tag, Action action, bool isPriority = false, int expectedMaxWait = 10000);

        T ExecuteLocked<T>(string tag, Func<T> function, bool isPriority = false, int expectedMaxWait = 10000);
    }
}
