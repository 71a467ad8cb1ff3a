/*
 * Converts dither settings given in millimetres into controller microstep units, choosing the
 * formula from the configured InstrumentConfiguration.Motion_System on every call. Prism and
 * LM_Prism scale every axis linearly by its microsteps-per-mm entry. LMAME treats axis A as
 * rotary, axis B as linear and gives axis C no dither. Any other motion system throws, so callers
 * must handle the exception for unsupported hardware.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using System;

namespace Taldarix.MotionController
{
    public static class DitherHelper
    {
        private const double DEGREES_TO_RADIANS = Math.PI / 180;
        private const int DEGREES_PER_REV = 360;
        private const double RADIANS_PER_REV = 2 * Math.PI;

        /// <summary>
        /// For Prism systems the speed is scaled by axis 0's microsteps-per-mm when axisOneRadius
        /// is positive, otherwise by axis 1's, so a zero or negative first radius picks axis 1. For
        /// LMAME the result is 1600 * speed / (axisRadius0 * π); for example speed 2 with radius 50
        /// gives 3200 / 157.08 ≈ 20.37.
        /// </summary>
        public static float GetDitherSpeed(float axisOneRadius, float axisTwoRadius, float axisThreeRadius, float speed)
        {
            switch (InstrumentConfiguration.Motion_System)
            {
                case MotionSystem.Prism:
                case MotionSystem.LM_Prism:
                    if (axisOneRadius > 0)
                    {
                        return (float)(speed * InstrumentConfiguration.Motion_MicrostepsPerMM[0]);
                    }
                    else
                    {
                        return (float)(speed * InstrumentConfiguration.Motion_MicrostepsPerMM[1]);
                    }
                case MotionSystem.LMAME:
                    return (float)((1600f) * speed / (InstrumentConfiguration.Motion_AxisRadii[0] * Math.PI));
                default:
                    throw new SonoLabMotionException($"Dither speed conversion for motion system {InstrumentConfiguration.Motion_System} not supported");
            }
        }
        public static float GetAxisADitherRadius(float radius)
        {
            switch (InstrumentConfiguration.Motion_System)
            {
                case MotionSystem.Prism:
                case MotionSystem.LM_Prism:
                    return (float)((radius) * InstrumentConfiguration.Motion_MicrostepsPerMM[0]);
                case MotionSystem.LMAME:
                    // The arcsine turns the linear offset into an angle in radians, and dividing
                    // by radians per microstep (2π / microsteps per rev) gives microsteps. For
                    // example, radius 5 on axis radius 10 with 3200 microsteps per rev gives
                    // asin(0.5) = π/6, so 1/12 rev ≈ 266.7. A ratio outside ±1 makes Math.Asin
                    // return NaN.
                    return (float)((Math.Asin(radius /
                            InstrumentConfiguration.Motion_AxisRadii[0]) /
                            (RADIANS_PER_REV / InstrumentConfiguration.Motion_MicrostepsPerRev[0])));
                default:
                    throw new SonoLabException($"Motion system {InstrumentConfiguration.Motion_System} not supported.");
            }
        }

        public static float GetAxisBDitherRadius(float radius)
        {
            switch (InstrumentConfiguration.Motion_System)
            {
                case MotionSystem.Prism:
                case MotionSystem.LM_Prism:
                case MotionSystem.LMAME:
                    // LMAME shares the linear formula here, so axis B is scaled like a linear axis
                    // on all three supported systems.
                    return (float)((radius) * InstrumentConfiguration.Motion_MicrostepsPerMM[1]);
                default:
                    throw new SonoLabException($"Motion system {InstrumentConfiguration.Motion_System} not supported.");
            }
        }

        public static float GetAxisCDitherRadius(float radius)
        {
            switch (InstrumentConfiguration.Motion_System)
            {
                case MotionSystem.Prism:
                case MotionSystem.LM_Prism:
                    return (float)((radius) * InstrumentConfiguration.Motion_MicrostepsPerMM[2]);
                case MotionSystem.LMAME:
                    // LMAME has no third dither axis, so any requested radius is replaced by zero
                    // rather than rejected.
                    return 0f;
                default:
                    throw new SonoLabException($"Motion system {InstrumentConfiguration.Motion_System} not supported.");
            }
        }
    }
}
