/*
 * Starts a water level stabilization countdown and reports the time remaining as a TimeSpan.
 */
using System;

namespace Taldarix.Common.Interfaces
{
	public interface IWaterLevelStabilizationManager
	{
		TimeSpan WaterStabilizationTimeRemaining { get; }

		void StartCountdown();
	}
}
