/*
 * Exposes the unlock screen's state and commands to unlock the application or shut down.
 */
namespace Taldarix.Common.Interfaces
{
	public interface IUnlockScreen
	{
		UnlockScreenState State { get; }
		void PerformShutdown ();
		void UnlockApplication ();
	}
}
