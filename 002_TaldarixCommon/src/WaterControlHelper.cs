/*
 * Checks the instrument's water state before fill, drain and level adjustment, and waits after a
 * fill from empty. The reservoir checks combine the configured water control scheme with live
 * status from the injected IInstrumentStatus. When they return true, they also show a warning
 * dialog.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class WaterControlHelper : IWaterControlHelper
    {
        private IInstrumentStatus _instrumentStatus;

        public WaterControlHelper(IInstrumentStatus instrumentStatus)
        {
            _instrumentStatus = instrumentStatus;
        }

        public bool IsSupplyReservoirEmpty()
        {
            // Reports empty only when the scheme supports supply and waste reservoirs; otherwise
            // the status flag is not read and the result is false.
            var isSupplyReservoirEmpty = InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported()
                                            && _instrumentStatus.SupplyReservoirEmpty;
            if (isSupplyReservoirEmpty)
            {
                StaticDialogBoxManager.ShowMessage("Cannot fill bath, supply reservoir is empty",
                                               "",
                                               MessageBoxButton.OK,
                                               MessageBoxImage.Exclamation
                                               );
            }

            return isSupplyReservoirEmpty;
        }

        public bool IsWasteReservoirFull()
        {
            var isWasteReservoirFull = InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported()
                                            && _instrumentStatus.WasteReservoirFull;
            if (isWasteReservoirFull)
            {
                StaticDialogBoxManager.ShowMessage("Cannot drain bath, waste reservoir is full",
                                               "",
                                               MessageBoxButton.OK,
                                               MessageBoxImage.Exclamation
                                               );
            }

            return isWasteReservoirFull;
        }

        public bool NeedToAdjustWaterLevelAfterFill(float targetLevel)
        {
            // Example: target 50, current 48.5 and tolerance 2 give a difference of 1.5, so no
            // adjustment is needed; a difference equal to the tolerance does need one.
            return Math.Abs(targetLevel - _instrumentStatus.CurrentWaterLevel) >= InstrumentConfiguration.Water_LevelTolerance;
        }

        public void WaitAfterFillFromEmpty(Func<bool> waitFunc = null)
        {
            // implement wait in a way that is responsive to an abort
            if (InstrumentConfiguration.Water_WaitAfterFillFromEmpty <= 0)
            {
                return;
            }

            Stopwatch watch = new Stopwatch();
            watch.Start();

            // The setting is in seconds. The loop polls every 500 ms and blocks the calling
            // thread, so it may run up to about half a second past the limit. A waitFunc returning
            // true ends the wait early, and it is checked before the abort check.
            while (watch.ElapsedMilliseconds < InstrumentConfiguration.Water_WaitAfterFillFromEmpty * 1000)
            {
                if (waitFunc != null)
                {
                    if (waitFunc())
                    {
                        return;
                    }
                }

                // will throw if the current activity is aborting
                CurrentActivityManager.ThrowIfActivityIsAborting();

                Thread.Sleep(500);
            }
        }
    }
}
