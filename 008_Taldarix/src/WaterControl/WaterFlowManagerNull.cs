using Taldarix.Common;
using System;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;
using WaterAdjustResult = Taldarix.Common.Interfaces.WaterAdjustResult;

namespace Taldarix.WaterControl
{
    public class WaterFlowManagerNull : IWaterFlowManager
    {
        public bool IsBusy { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public void AdjustLevel(TargetWaterLevelType targetWaterLevelType, double targetLevel)
        {
            throw new NotImplementedException();
        }

        public bool CanChangeState()
        {
            throw new NotImplementedException();
        }

        public void WaitForNotRequestedState()
        {
        }

        public bool CanCirculate()
        {
            return true;
        }

        public void Circulate()
        {
            throw new NotImplementedException();
        }

        public void Drain()
        {
            throw new NotImplementedException();
        }

		/// <summary>
		/// Returns Unknown whatever the throwIfUnknown argument is, so it never throws.
		/// </summary>
		public WaterFlowState InferStateFromInstrument(bool throwIfUnknown = false)
        {
			return WaterFlowState.Unknown;
		}

        public bool IsDrained()
        {
            return false;
        }

        public void ShutOff()
        {
            throw new NotImplementedException();
        }

        public void SetLowWaterPressureParameters()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the type's default value, as nothing has ever been adjusted.
        /// </summary>
        public WaterAdjustResult LastWaterAdjustResult => default(WaterAdjustResult);
    }
}
