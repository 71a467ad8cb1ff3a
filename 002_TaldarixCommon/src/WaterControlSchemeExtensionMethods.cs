/*
 * Answers, for each water control scheme, whether a bath feature exists and what the supply and
 * waste valves are called, so callers can offer or hide water-handling features per scheme. Each
 * method is a pure check on the enum value, with no shared state. Most name the schemes that lack
 * a feature and return true for all others, so Unknown gets the feature by default wherever it is
 * not named. The chiller pump, chiller status, reservoir, run-without-chiller and direct
 * temperature checks work the other way and name only the schemes that have the feature.
 */
namespace Taldarix.Common
{
    public static class WaterControlSchemeExtensionMethods
    {
        /// <summary>
        /// WCS2_0 is the only scheme without UV light.
        /// </summary>
        public static bool IsUVLightSupported(this WaterControlScheme wcs)
        {
            if (wcs == WaterControlScheme.WCS2_0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True for every scheme, unlike IsCirculateSupported below, which excludes WCS2_0.
        /// </summary>
        public static bool IsCirculationSupported(this WaterControlScheme wcs)
        {
            return true;
        }

        public static bool IsCirculateSupported(this WaterControlScheme wcs)
        {
            if (wcs == WaterControlScheme.WCS2_0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// WCS2_0 and WCS3_0 lack the circulation pump, and circulation speed control below
        /// excludes the same two schemes.
        /// </summary>
        public static bool IsCirculationPumpSupported(this WaterControlScheme wcs)
        {
            if (wcs == WaterControlScheme.WCS2_0)
            {
                return false;
            }
            if (wcs == WaterControlScheme.WCS3_0)
            {
                return false;
            }
            return true;
        }

        public static bool IsCirculationSpeedControlSupported(this WaterControlScheme wcs)
        {
            if (wcs == WaterControlScheme.WCS2_0)
            {
                return false;
            }
            if (wcs == WaterControlScheme.WCS3_0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Degas pump and degas speed control are both missing on WCS3_1 and WCS3_05 and present on
        /// every other scheme, WCS2_0 included.
        /// </summary>
        public static bool IsDegasPumpSupported(this WaterControlScheme wcs)
        {
            if (wcs == WaterControlScheme.WCS3_1)
            {
                return false;
            }
            if (wcs == WaterControlScheme.WCS3_05)
            {
                return false;
            }
            return true;
        }

        public static bool IsDegasSpeedControlSupported(this WaterControlScheme wcs)
        {
            if (wcs == WaterControlScheme.WCS3_1)
            {
                return false;
            }
            if (wcs == WaterControlScheme.WCS3_05)
            {
                return false;
            }
            return true;
        }

        public static bool IsChillerSupported(this WaterControlScheme wcs)
        {
            if (wcs == WaterControlScheme.INTERNAL1_0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only for WCS2_0; every other scheme needs a chiller.
        /// </summary>
        public static bool CanRunWithoutChiller(this WaterControlScheme wcs)
        {
            if (wcs != WaterControlScheme.WCS2_0)
            {
                return false;
            }
            return true;
        }

        public static bool IsChillerErrorsSupported(this WaterControlScheme wcs)
        {
            if (wcs == WaterControlScheme.WCS2_0)
            {
                return false;
            }
            if (wcs == WaterControlScheme.INTERNAL1_0)
            {
                return false;
            }
            return true;
        }

        public static bool IsChillerPumpSupported(this WaterControlScheme wcs)
        {
            return wcs == WaterControlScheme.WCS3_0;
        }

        /// <summary>
        /// True for WCS3_0, WCS3_1 and WCS3_05 and false for WCS2_0, INTERNAL1_0 and Unknown; once
        /// the first two are ruled out, the inner return decides WCS3_05.
        /// </summary>
        public static bool IsChillerStatusSupported(this WaterControlScheme wcs)
        {
            if (wcs != WaterControlScheme.WCS3_0 && wcs != WaterControlScheme.WCS3_1)
            {
                return wcs == WaterControlScheme.WCS3_05;
            }

            return true;
        }

        public static bool IsTemperatureControlSupported(this WaterControlScheme wcs)
        {
            if (wcs == WaterControlScheme.INTERNAL1_0)
            {
                return false;
            }
            return true;
        }

        public static bool IsDrainSupported(this WaterControlScheme wcs)
        {
            if (wcs == WaterControlScheme.WCS2_0)
            {
                return false;
            }
            return true;
        }

        public static bool IsSupplyValveSupported(this WaterControlScheme wcs)
        {
            return true;
        }

        public static bool IsWasteValveSupported(this WaterControlScheme wcs)
        {
            return true;
        }

        /// <summary>
        /// WCS2_0 names its two valves Supply 1 and Supply 2 (see GetWasteValveName); every other
        /// scheme uses Supply and Waste.
        /// </summary>
        public static string GetSupplyValveName(this WaterControlScheme wcs)
        {
            switch (wcs)
            {
                case WaterControlScheme.WCS2_0:
                    return "Supply 1";
                default:
                    return "Supply";
            }
        }

        public static string GetWasteValveName(this WaterControlScheme wcs)
        {
            switch (wcs)
            {
                case WaterControlScheme.WCS2_0:
                    return "Supply 2";
                default:
                    return "Waste";
            }
        }

        /// <summary>
        /// False for every scheme, whatever the argument.
        /// </summary>
        public static bool IsBypassValveSupported(this WaterControlScheme wcs)
        {
            return false;
        }

        /// <summary>
        /// True only for INTERNAL1_0.
        /// </summary>
        public static bool AreSupplyAndWasteReservoirsSupported(this WaterControlScheme wcs)
        {
            if (wcs != WaterControlScheme.INTERNAL1_0)
            {
                return false;
            }
            return true;
        }

        public static bool IsFillToLoadSupported(this WaterControlScheme wcs)
        {
            if (wcs == WaterControlScheme.WCS2_0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True for INTERNAL1_0 and WCS3_1 only; for any other scheme the inner comparison with
        /// WCS3_1 gives false.
        /// </summary>
        public static bool DirectlyControlsBathTemperature(this WaterControlScheme wcs)
        {
            if (wcs != WaterControlScheme.INTERNAL1_0)
            {
                return wcs == WaterControlScheme.WCS3_1;
            }
            return true;
        }
    }
}
