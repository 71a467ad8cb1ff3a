/*
 * Describes what each motion system can do: its number of axes, which optional axes it has, the
 * index of each axis, and which settings it allows. YDither_Z has two axes, with Y at index 0 and
 * Z at 1. The X_Y_Z systems put X, Y and Z at 0, 1 and 2. None has no axes and returns -1 for
 * every index. A system without a case gets four-axis answers from the capability tests but -1
 * from the index getters, so each method needs checking when a system is added.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public static class MotionSystemExtensionMethods
    {
        public static int NumberOfAxes(this MotionSystem system)
        {
            switch (system)
            {
                case MotionSystem.None:
                    return 0;
                case MotionSystem.YDither_Z:
                    return 2;
                // X_Y_Z_XPrime shares the default branch, so it and any unlisted system report
                // four axes.
                case MotionSystem.X_Y_Z_XPrime:
                default:
                    return 4;
            }
        }

        public static bool ThirdAxisSupported(this MotionSystem system)
        {
            switch (system)
            {
                case MotionSystem.YDither_Z:
                case MotionSystem.None:
                    return false;

                case MotionSystem.X_Y_Z_XPrime:
                    return true;

                default:
                    return true;
            }
        }

        public static bool FourthAxisSupported(this MotionSystem system)
        {
            // This is the same mapping as ThirdAxisSupported, so the two tests currently always
            // agree.
            switch (system)
            {
                case MotionSystem.YDither_Z:
                case MotionSystem.None:
                    return false;

                case MotionSystem.X_Y_Z_XPrime:
                    return true;

                default:
                    return true;
            }
        }

        public static bool CenterPosFourthAxisSupported(this MotionSystem system)
        {
            // X_Y_Z_XPrime returns false here even though it supports a fourth axis. Other
            // four-axis systems, such as X_Y_Z_ZPrime, return true through the default.
            switch (system)
            {
                case MotionSystem.X_Y_Z_XPrime:
                case MotionSystem.YDither_Z:
                case MotionSystem.None:
                    return false;

                default:
                    return true;
            }
        }

        public static bool IsTwoAxisSystem(this MotionSystem system)
        {
            switch (system)
            {
                case MotionSystem.YDither_Z:
                    return true;

                case MotionSystem.X_Y_Z_XPrime:
                case MotionSystem.X_Y_Z_ZPrime:
                case MotionSystem.None:
                default:
                    return false;
            }
        }

        public static bool IsFourAxisSystem(this MotionSystem system)
        {
            switch (system)
            {
                // Defaults to true, so any system other than YDither_Z and None, unlisted ones
                // included, counts as four-axis.
                case MotionSystem.YDither_Z:
                case MotionSystem.None:
                    return false;
                default:
                    return true;
            }
        }

        public static bool PlateSupported(this MotionSystem system)
        {
            switch (system)
            {
                case MotionSystem.YDither_Z:
                case MotionSystem.None:
                    return false;
                default:
                    return true;
            }
        }

        public static int GetXAxisIndex(this MotionSystem system)
        {
            switch (system)
            {
                // Index 0 is X only in the X_Y_Z systems. YDither_Z has no X axis and falls
                // through to -1, so callers must check for -1 before using the index.
                case MotionSystem.X_Y_Z_XPrime:
                case MotionSystem.X_Y_Z_ZPrime:
                    return 0;

                case MotionSystem.None:
                default:
                    return -1;
            }
        }

        public static int GetYAxisIndex(this MotionSystem system)
        {
            switch (system)
            {
                // Y comes first in YDither_Z and second in the X_Y_Z systems, which is why the
                // index depends on the system.
                case MotionSystem.YDither_Z:
                    return 0;

                case MotionSystem.X_Y_Z_XPrime:
                case MotionSystem.X_Y_Z_ZPrime:
                    return 1;

                case MotionSystem.None:
                default:
                    return -1;
            }
        }

        public static int GetZAxisIndex(this MotionSystem system)
        {
            switch (system)
            {
                case MotionSystem.YDither_Z:
                    return 1;

                case MotionSystem.X_Y_Z_XPrime:
                case MotionSystem.X_Y_Z_ZPrime:
                    return 2;

                case MotionSystem.None:
                default:
                    return -1;
            }
        }

        public static bool RequiresHomeOffset(this MotionSystem system)
        {
            switch (system)
            {
                // Only YDither_Z requires a home offset.
                case MotionSystem.YDither_Z:
                    return true;

                default:
                    return false;
            }
        }

        public static bool IgnoreEncoderChecksSettingIsValid(this MotionSystem system, bool ignoreDEncoderCheck)
        {
            switch (system)
            {
                // On YDither_Z the setting is valid only when ignoreDEncoderCheck is false. Every
                // other system accepts either value.
                case MotionSystem.YDither_Z:
                    return !ignoreDEncoderCheck;

                default:
                    return true;
            }
        }

        public static bool ThreeAxisMoveSettingIsValid(this MotionSystem system, bool threeAxisMove)
        {
            switch (system)
            {
                // A two-axis YDither_Z allows this setting only when threeAxisMove is false. Other
                // systems accept either value.
                case MotionSystem.YDither_Z:
                    return !threeAxisMove;

                default:
                    return true;
            }
        }

        public static bool IsMotionSupported(this MotionSystem system)
        {
            // Any system except None counts as supporting motion, two-axis systems included.
            return system != MotionSystem.None;
        }
    }
}
