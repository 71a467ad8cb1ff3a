/*
 * Converts per-axis position lists between millimetres and controller units, choosing the formulas
 * from the configured motion system on every call. TC1 and TCR_TC4 scale each axis by its own
 * microsteps-per-mm factor. TC3 handles the first axis on its own, using a table lookup, a
 * polynomial or a radius-based formula, and scales the remaining axes by their factors. The TC3
 * absolute path to controller units depends on a table loaded from a CSV file on first use and
 * cached in a static field. On every axis, values equal to Int32.MaxValue or Int32.MinValue pass
 * through unconverted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using System.IO;

namespace Taldarix.MotionController
{
	public static class MotionConversion
	{
		private const double DEGREES_TO_RADIANS = Math.PI / 180;
		private const int DEGREES_PER_REV = 360;
		private const double RADIANS_PER_REV = ( 2 * Math.PI );

        /// <summary>
        /// Cached lookup from a target rounded to two decimals to native units for the first TC3
        /// axis; it stays null until the property below is first read.
        /// </summary>
        private static Dictionary<double, double> _yDitherZConversions;

        public static Dictionary<double, double> YDither_Z_Conversions
        {
            get
            {
                // Loads on first access; the file is read only while the cache is still null.
                if (_yDitherZConversions == null)
                {
                    _yDitherZConversions = LoadConversionDictionary();
                }
                return _yDitherZConversions;
            }
        }

        private static Dictionary<double, double> LoadConversionDictionary()
        {

            // Only TC3 uses the table; any other motion system gets null.
            if (InstrumentConfiguration.Motion_System == MotionSystem.TC3)
            {
                IEnumerable<string> lines = File.ReadLines(@"Dither axis conversions.csv");
                IEnumerable<string[]> rows = lines.Select(line => line.Split(','));
                Dictionary<double, double> dictionary = rows.ToDictionary(values => Convert.ToDouble(values[0]), values => Convert.ToDouble(values[1]));

                return dictionary;
            }
            else
            {
                return null;
            }

        }

        ///<summary>
        ///This method converts a desired target position in Millimeters or Z Position for each axis
        ///into whatever units the Motion Controller uses; namely, encoder steps.
        ///</summary>
        ///<param name="targetInMm">Target end position of motors in Millimeters or Dither Axis Z Position.</param>
        ///<param name="type">Absolute or Relative Conversion</param>
        ///<param name="ignoreSoftLimits">Ignore soft limits and move to the hardstops</param>
        public static List<double> ConvertToMicroSteps( this IEnumerable<double> targetInMm, ConversionType type, bool ignoreSoftLimits = true )
	    {
            // The output is as long as the shorter of the target list and Motion_MicrostepsPerMM,
            // because Zip stops at the shorter sequence.
            switch (InstrumentConfiguration.Motion_System)
            {
                case MotionSystem.TC1:
                case MotionSystem.TCR_TC4:
                    // Each axis is multiplied by its own factor; for example, 2.5 mm at 400
                    // microsteps/mm gives 1000.
                    return targetInMm.Zip(InstrumentConfiguration.Motion_MicrostepsPerMM, (v, c) =>
                    {
                        if (v == Int32.MaxValue || v == Int32.MinValue)
                            return v;
                        else return v * c;
                    }).ToList();
                case MotionSystem.TC3:
                    List<double> minimumCommandList = new List<double>();

                    // The targets are materialised so the first axis can be handled apart from the
                    // rest; empty input yields an empty list.
                    List<double> mm = targetInMm.ToList();
                    if (mm.Count > 0)
                    {
                        if (mm[0] == Int32.MaxValue || mm[0] == Int32.MinValue)
                        {
                            minimumCommandList.Add(mm[0]);
                        }
                        else
                        {
                            switch (type)
                            {
                                case ConversionType.ABSOLUTE:
                                    try
                                    {
                                        // The key is the target rounded to two decimals, so 1.234
                                        // looks up 1.23. A target with no row in the table
                                        // surfaces as SonoLabMotionException.
                                        minimumCommandList.Add(YDither_Z_Conversions[Math.Round(mm[0], 2)]);
                                    }
                                    catch (KeyNotFoundException key)
                                    {
                                        throw new SonoLabMotionException("Target is beyond maximum range", key);
                                    }

                                    break;
                                case ConversionType.RELATIVE:
                                case ConversionType.ABSOLUTE_VELOCITY_CHANGES:
                                    // Scales by 1600 over π times the first axis radius; with
                                    // radius 2, a 1 mm move gives 1600 / (2π) ≈ 254.6.
                                    // ConvertToMillimeters applies the exact inverse.
                                    minimumCommandList.Add(1600 * mm[0] / (InstrumentConfiguration.Motion_AxisRadii[0] * Math.PI));
                                    break;
                            }
                        }
                    }
                    if (mm.Count > 1)
                    {
                        List<double> truncatedTargetList = mm.GetRange(1, mm.Count - 1);
                        // Skips index 0 of both lists so each remaining axis pairs with its own
                        // factor; this needs Motion_MicrostepsPerMM to have at least one entry.
                        List<double> remainingMicrosteps = InstrumentConfiguration.Motion_MicrostepsPerMM.GetRange(1, InstrumentConfiguration.Motion_MicrostepsPerMM.Count - 1);
                        List<double> otherAxesCommandList = truncatedTargetList.Zip(remainingMicrosteps, (v, c) =>
                           {
                               if (v == Int32.MaxValue || v == Int32.MinValue)
                                   return v;
                               else return v * c;
                           }).ToList<double>();

                        // The check runs only for absolute moves with ignoreSoftLimits set to
                        // false, which is not the default, and it checks only axis index 1.
                        if (type == ConversionType.ABSOLUTE && !ignoreSoftLimits)
                        {
                            double uC = InstrumentConfiguration.Motion_ForwardLimits[1] * InstrumentConfiguration.Motion_MicrostepsPerMM[1];
                            double lC = InstrumentConfiguration.Motion_ReverseLimits[1] * InstrumentConfiguration.Motion_MicrostepsPerMM[1];

                            // Max and Min make the bounds independent of which limit is larger;
                            // for example, forward 10 and reverse -5 at 100 microsteps/mm give the
                            // range -500 to 1000.
                            double upperC = Math.Max(uC, lC);
                            double lowerC = Math.Min(uC, lC);

                            // Make sure target is within Z limits
                            if (otherAxesCommandList[0] > upperC || otherAxesCommandList[0] < lowerC)
                                throw new SonoLabMotionException("Target is beyond maximum Z range", MotionErrorType.CommandFailure);
                        }


                        minimumCommandList.AddRange(otherAxesCommandList);
                    }

                    return minimumCommandList;
                default:
                    // Any motion system other than TC1, TCR_TC4 or TC3 is rejected.
                    throw new SonoLabException(string.Format("Motion system {0} not supported.",
                                                             InstrumentConfiguration.Motion_System));
            }
		}

        ///<summary>
        ///This method converts the Controller's or Dither Axis' native units into Millimeters or ZPosition for the dither axis.
        ///</summary>
        ///<param name="vals">List of axis positions to be converted</param>
        ///<param name="type">Type of conversion used</param>
        public static List<double> ConvertToMillimeters( this IEnumerable<double> vals, ConversionType type )
        {
            switch (InstrumentConfiguration.Motion_System)
            {
                case MotionSystem.TC1:
                case MotionSystem.TCR_TC4:
                    // Inverse of the TC1/TCR_TC4 scaling in ConvertToMicroSteps: each axis is
                    // divided by its factor, without rounding.
                    return vals.Zip(InstrumentConfiguration.Motion_MicrostepsPerMM, (v, c) =>
                    {
                        if (v == Int32.MaxValue || v == Int32.MinValue)
                            return v;
                        else return v / c;
                    }).ToList();
                case MotionSystem.TC3:
                    List<double> minimumCommandList = new List<double>();

                    List<double> mm = vals.ToList();
                    if (mm.Count > 0)
                    {
                        if (mm[0] == Int32.MaxValue || mm[0] == Int32.MinValue)
                        {
                            minimumCommandList.Add(mm[0]);
                        }
                        else
                        {
                            switch (type)
                            {
                                case ConversionType.ABSOLUTE:
                                    //f(x) = 5*10^-19*x^6 + 10^-15*x^5 - 10^-12*x^4 - 6*10^-9*x^3 + 10^-6*x^2 + 0.0098*x - 0.2492
                                    double px = 5 * Math.Pow(10, -19) * Math.Pow(mm[0], 6);
                                    double py = Math.Pow(10, -15) * Math.Pow(mm[0], 5);
                                    double pz = -Math.Pow(10, -12) * Math.Pow(mm[0], 4);
                                    double pw = -6 * Math.Pow(10, -9) * Math.Pow(mm[0], 3);
                                    double pk = Math.Pow(10, -6) * Math.Pow(mm[0], 2);
                                    double pj = 0.0098 * mm[0] - 0.2492;
                                    // The native value goes through the polynomial in the comment
                                    // above and is rounded to two decimals. For example, x = 0
                                    // gives -0.2492, which rounds to -0.25, and x = 100 gives
                                    // about 0.7347, which rounds to 0.73. This path does not use
                                    // the CSV table read by ConvertToMicroSteps.
                                    double outChange = Math.Round(px + py + pz + pw + pk + pj, 2);

                                    minimumCommandList.Add(outChange);

                                    break;
                                case ConversionType.RELATIVE:
                                case ConversionType.ABSOLUTE_VELOCITY_CHANGES:
                                    // Inverse of the relative formula in ConvertToMicroSteps:
                                    // 254.6 steps with radius 2 gives back about 1 mm.
                                    minimumCommandList.Add(InstrumentConfiguration.Motion_AxisRadii[0] * Math.PI * (mm[0]) / 1600);
                                    break;
                            }
                        }
                    }
                    if (mm.Count > 1)
                    {
                        List<double> truncatedVals = mm.GetRange(1, mm.Count - 1);
                        List<double> remainingMicrosteps = InstrumentConfiguration.Motion_MicrostepsPerMM.GetRange(1, InstrumentConfiguration.Motion_MicrostepsPerMM.Count - 1);
                        List<double> otherAxesCommandList = truncatedVals.Zip(remainingMicrosteps, (v, c) =>
                        {
                            if (v == Int32.MaxValue || v == Int32.MinValue)
                                return v;
                            else return Math.Round(v / c, 2);
                        }).ToList<double>();

                        minimumCommandList.AddRange(otherAxesCommandList);

                    }

                    return minimumCommandList;

                default:
                    throw new SonoLabException(string.Format("Motion system {0} not supported.",
                                                             InstrumentConfiguration.Motion_System));
            }
        }
    }
}
