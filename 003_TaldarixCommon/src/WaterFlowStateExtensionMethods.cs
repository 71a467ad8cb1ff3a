/*
 * Classifies water flow states, treating each requested state the same as its active state.
 * IsAdjustingLevel covers exactly the states of IsLeveling and IsDraining combined, and filling
 * counts as leveling.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public static class WaterFlowStateExtensionMethods
    {
        public static bool IsAdjustingLevel(this WaterFlowState waterFlowState)
        {
            return waterFlowState == WaterFlowState.LevelingRequested
                    || waterFlowState == WaterFlowState.Leveling
                    || waterFlowState == WaterFlowState.DrainingRequested
                    || waterFlowState == WaterFlowState.Draining
                    || waterFlowState == WaterFlowState.FillingRequested
                    || waterFlowState == WaterFlowState.Filling;
        }

        public static bool IsRequestedState(this WaterFlowState waterFlowState)
        {
            // The circulating and off requests count here even though they do not adjust the
            // level. Only the Requested states return true, never the active ones.
            return waterFlowState == WaterFlowState.LevelingRequested
                    || waterFlowState == WaterFlowState.DrainingRequested
                    || waterFlowState == WaterFlowState.FillingRequested
                    || waterFlowState == WaterFlowState.CirculatingRequested
                    || waterFlowState == WaterFlowState.OffRequested;
        }

        public static bool IsLeveling(this WaterFlowState waterFlowState)
        {
            // Filling counts as leveling, so a caller checking IsLeveling also sees fills, whether
            // requested or in progress.
            return waterFlowState == WaterFlowState.LevelingRequested
                    || waterFlowState == WaterFlowState.Leveling
                    || waterFlowState == WaterFlowState.FillingRequested
                    || waterFlowState == WaterFlowState.Filling;
        }

        public static bool IsDraining(this WaterFlowState waterFlowState)
        {
            // Both a requested drain and an active drain count, matching how IsAdjustingLevel
            // treats draining.
            return waterFlowState == WaterFlowState.DrainingRequested
                    || waterFlowState == WaterFlowState.Draining;
        }
    }
}
