/*
 * Checks the supply and waste reservoirs, decides whether a fill needs a later level adjustment,
 * and waits after filling from empty, optionally with a caller-supplied condition.
 */
using System;

namespace Taldarix.Common.Interfaces
{
    public interface IWaterControlHelper
    {
        bool IsSupplyReservoirEmpty();
        bool IsWasteReservoirFull();
        bool NeedToAdjustWaterLevelAfterFill(float targetLevel);
        void WaitAfterFillFromEmpty(Func<bool> waitFunc = null);
    }
}
