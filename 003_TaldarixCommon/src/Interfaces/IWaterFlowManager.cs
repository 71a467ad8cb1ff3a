/*
 * Controls water flow: adjust to a target level of a given type, shut off, drain or circulate. It
 * also reports whether it is busy, drained or able to change state, infers the current state from
 * the instrument, and keeps the last adjustment result.
 */
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.Common.Interfaces
{
	public interface IWaterFlowManager
	{
		void AdjustLevel( TargetWaterLevelType waterLevelType, double targetLevel);
		void ShutOff();
		void Drain();
		void Circulate();
		bool IsBusy { get; set; }
		bool CanCirculate();
		bool IsDrained();
		bool CanChangeState();
		void WaitForNotRequestedState();
		WaterFlowState InferStateFromInstrument( bool throwIfUnknown = false );
		void SetLowWaterPressureParameters();

		WaterAdjustResult LastWaterAdjustResult { get; }
	}
}
