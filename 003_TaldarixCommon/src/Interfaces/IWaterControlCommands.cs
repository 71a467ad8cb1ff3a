
/*
 * Issues bath water commands tagged with their activity origin: adjust the level for a holder or
 * to an explicit float target, fill, fill to load and drain. It also covers circulation, turning
 * flow off and standby.
 */
namespace Taldarix.Common.Interfaces
{
	public interface IWaterControlCommands
	{
		void AdjustWaterLevel (ActivityOrigin activityOrigin, IHolder holder);
		void AdjustWaterLevel (ActivityOrigin activityOrigin, float targetWaterLevel);
		void FillBath (ActivityOrigin activityOrigin);
		void FillToLoad (ActivityOrigin activityOrigin);
		void DrainBath (ActivityOrigin activityOrigin);
		void TryCirculateWater (bool showUI);
		void WaterFlowOff (bool showUI);
		void EnterStandBy ();
	}
}
