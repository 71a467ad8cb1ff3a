/*
 * Runs an action or a value-returning function under a tagged lock, with optional priority and an
 * expected maximum wait.
 */
using System;

namespace Taldarix.Common.Interfaces
{
	public interface IThreadsafe
	{
		void ExecuteLocked(string tag, Action action, bool isPriority = false, int expectedMaxWait = 30000);
		T ExecuteLocked<T>(string tag, Func<T> function, bool isPriority = false, int expectedMaxWait = 30000);
	}
}
