using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.SonoLab.MethodManager
{
    /// <summary>
    /// Calculates the estimated run time for a method.  The calculation is based upon the movement 
    /// times specified in the instrument settings for the movement and wait (settle) times, and 
    /// by adding in the time of each step in the method.    
    /// </summary>
    /// <remarks>
    /// This class is not thread safe.  Create a new instance of this class for each method that 
    /// will need time calcuations performed.
    /// </remarks>
    public class StepTimeCalculator
    {
        private const int SECONDS_TO_MILLISECONDS = 1000;
        private static long SCAN_OVERHEAD_INTRODUCED_BY_MOTION_TIMING = 2500;
        private Method _method;
        private IHolder _holder;
        private bool _scanDirectionIsForward;
        public List<HolderPosition> PositionRestrictions { get; set; }

        /// <summary>
        /// Create an instance of <see cref="StepTimeCalculator"/> for a specified <see cref="IMethod"/>
        /// </summary>
        public StepTimeCalculator(IMethod method)
        {
            _method = method as Method;
            //optimization
            _holder = _method?.Holder;
        }

        private Coordinate _previousCoord = null;
        private bool _internalCall = false;

        /// <summary>
        /// Calculates the total estimated run time of a method.
        /// </summary>
        /// <returns>The estimated run time in milliseconds</returns>
        public long CalculateTotalRunTime()
        {
            if (_method == null) return 0;
            _previousCoord = null;
            _scanDirectionIsForward = true;
            long runtime = CalculateStepRunTime(_method.MethodSteps);

            if (_method.IsIPValidationRequired())
            {
                runtime += InstrumentConfiguration.Method_RFIDScanTimeEstimate;
            }
            runtime += InstrumentConfiguration.Method_MoveToStartTimeEstimate;
            return runtime;
        }

        private long CalculateStepRunTime(IEnumerable<IStep> steps, IStep parent = null)
        {
            long runtime = steps.Sum(step =>
            {
                _internalCall = true;
                long t = CalculateStepRunTime(step);
                _internalCall = false;
                return t;
            });
            return runtime;
        }

        /// <summary>
        /// Calculates the estimated run time of a single <see cref="IStep"/> (which may, of 
        /// course, be an individual step or a container step whose duration would be the 
        /// sum of the containing steps.)
        /// </summary>
        public long CalculateStepRunTime(IStep step)
        {
            if (!_internalCall)
            {
                _previousCoord = null;
            }
            switch (step)
            {
                case RepeatStep rs: return CalculateRunTime(rs);
                case ProcessStep ps: return CalculateRunTime(ps);
                case TreatmentStep ts: return CalculateRunTime(ts);
                case ScanStep ss: return CalculateRunTime(ss, _previousCoord);
                case DelayStep ds: return CalculateRunTime(ds);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Calculates and returns the run time of a specified <see cref="RepeatStep"/>
        /// </summary>
        /// <param name="step">The repeat step to calculate</param>
        /// <returns>estimated run time</returns>
        public long CalculateRunTime(RepeatStep step)
        {
            long totalRunTime = 0;
            for (int i = 1; i <= step.Iterations; i++)
            {
                long stepRunTime = CalculateStepRunTime(step.InnerSteps, step);
                totalRunTime += stepRunTime;
            }
            return totalRunTime;
        }
        /// <summary>
        /// Calculates and returns the run time of a specified <see cref="ProcessStep"/>
        /// </summary>
        /// <param name="step">The process step to calculate</param>
        /// <returns>estimated run time</returns>
        public long CalculateRunTime(ProcessStep step)
        {
            int locationCount = step.SampleLocations.Count;
            if (PositionRestrictions != null && PositionRestrictions.Count > 0)
            {
                locationCount = MethodParser.FilterProcessStepLocations(step, PositionRestrictions).Count;
            }
            long moveTime = 0;
            if (_holder != null)
            {
                var samples = MethodParser.FilterProcessStepLocations(step, PositionRestrictions);
                Coordinate coord = Coordinate.CreateCoordinateOfLength(InstrumentConfiguration.Motion_NumberOfAxes);
                foreach (var sample in samples)
                {
                    Coordinate newCoord = (Coordinate)InstrumentHelpers.CalculateSampleCoordinate(sample.Position, _holder, coord);
                    if (_previousCoord != null)
                    {
                        long movementTime = GetLongestAxisMoveTime(newCoord, _previousCoord);
                        moveTime += movementTime;
                    }
                    _previousCoord = newCoord;
                }


            }
            long runTime = locationCount * CalculateStepRunTime(step.InnerSteps, step) + moveTime;
            return runTime;
        }

        public long GetLongestAxisMoveTime(Coordinate endCoord, Coordinate startCoord)
        {
            if (endCoord == null || startCoord == null || startCoord.Equals(endCoord))
                return 0;
                        if (startCoord.Length > endCoord.Length)
            {
                endCoord = new Coordinate(startCoord.Length, endCoord.ToString());
            }
            else if (startCoord.Length < endCoord.Length)
            {
                startCoord = new Coordinate(endCoord.Length, startCoord.ToString());
            }
                        var distancesBetweenAxes = endCoord - startCoord;
            double longestDistance = 0;
            int axis = 0;
            for (int i = 0; i < distancesBetweenAxes.Length; i++)
            {
                if (Math.Abs(distancesBetweenAxes[i]) > longestDistance)
                {
                    longestDistance = Math.Abs(distancesBetweenAxes[i]);
                    axis = i;
                }
            }
            long movementTime = (long)((longestDistance / InstrumentConfiguration.Motion_MovementSpeeds[axis] + InstrumentConfiguration.Taldarix_MotionOverhead) * SECONDS_TO_MILLISECONDS);
            return movementTime;
        }

        /// <summary>
        /// Calculates and returns the run time of a specified <see cref="TreatmentStep"/>
        /// </summary>
        /// <param name="step">The treatment step to calculate</param>
        /// <returns>estimated run time</returns>
        public long CalculateRunTime(ITreatmentStep step)
        {
            return Conversions.SecondsToMilliseconds(step.Duration);
        }

        /// <summary>
        /// Calculates and returns the run time of a specified <see cref="DelayStep"/>
        /// </summary>
        /// <param name="step">The delay step to calculate</param>
        /// <returns>estimated run time</returns>
        public long CalculateRunTime(IDelayStep step)
        {
            return Conversions.SecondsToMilliseconds(step.Duration);
        }

        public long CalcOverheadIntroducedByMotionTiming(float speed)
        {
            return InstrumentConfiguration.Instrument_ScanUsesMotionForTiming ? System.Convert.ToInt64(SCAN_OVERHEAD_INTRODUCED_BY_MOTION_TIMING + (speed / 25.0)) : 0;
        }

        /// <summary>
        /// Calculates and returns the run time of a specified <see cref="ScanStep"/>
        /// </summary>
        /// <param name="step">The scan step to calculate</param>
        /// <returns>estimated run time in milliseconds</returns>
        public long CalculateRunTime(IScanStep step, Coordinate previous = null)
        {
            HolderPosition sPos, ePos;
            if (_scanDirectionIsForward)
            {
                sPos = step.StartPosition;
                ePos = step.EndPosition;
            }
            else
            {
                sPos = step.EndPosition;
                ePos = step.StartPosition;
            }

            if (PositionRestrictions != null && PositionRestrictions.Count > 0)
            {
                bool hasscan = MethodParser.FilterScanStepLocations(step, PositionRestrictions, out sPos, out ePos);
                if (!hasscan) return 0;
                if (!_scanDirectionIsForward)
                {
                    HolderPosition tmp = sPos;
                    sPos = ePos;
                    ePos = tmp;
                }
            }
            Coordinate coord = Coordinate.CreateCoordinateOfLength(InstrumentConfiguration.Motion_NumberOfAxes);
            if (!sPos.IsSinglePosition() || !ePos.IsSinglePosition())
                return 0;

            var start = (Coordinate)InstrumentHelpers.CalculateScanStart(sPos, _holder, coord, _scanDirectionIsForward);
            double scanStart = start[0];

            var end = (Coordinate)InstrumentHelpers.CalculateScanEnd(ePos, _holder, coord, _scanDirectionIsForward);
            double scanEnd = end[0];

            double distance = Math.Abs(scanStart - scanEnd);

            long moveToStartTime = GetLongestAxisMoveTime(start, previous ?? _previousCoord);

            long runTime = (long)((distance / step.Speed + InstrumentConfiguration.Taldarix_ScanOverhead) * SECONDS_TO_MILLISECONDS +
                moveToStartTime);
            _previousCoord = end;
            if (step.ScanDirection == ScanDirection.Alternate)
            {
                _scanDirectionIsForward = !_scanDirectionIsForward;
            }
            return runTime;
        }
    }
}
