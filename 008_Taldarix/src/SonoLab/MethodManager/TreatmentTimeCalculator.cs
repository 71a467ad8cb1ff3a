/*
 * Estimates a method's run time in milliseconds by walking its step tree. The public entry point
 * sums the top-level steps and dispatches each step by its runtime type. Repeat and process steps
 * multiply the summed time of their inner steps, and treatment and delay steps convert their
 * seconds to milliseconds. Scan steps derive their time from travel distance and speed. Setting
 * PositionRestrictions before calling narrows process and scan steps to the given positions, and
 * the constructor captures the holder once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Taldarix.Common.Interfaces;
using Taldarix.Common;

namespace Taldarix.SonoLab.MethodManager
{
    public class TreatmentTimeCalculator
    {
        #region Private Members

        //__from testing, it takes the profiling system an average of 
        //2.5 seconds to acknowledge a scan has reached it's destination,
        //to stop motion. This extra time is added on to the calculated time for 
        //the scan. It will be a close value to the actual time.
        private static long SCAN_OVERHEAD_INTRODUCED_BY_MOTION_TIMING = 2500;

        /// <summary>
        /// A zero coordinate shared by all instances and passed as the centre position to the scan
        /// start and end calculations.
        /// </summary>
        private static ICoordinate _centerPosition = new Coordinate( 0, 0, 0, 0 );

        private Method _method;

        private IHolder _holder;

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Restricts the calculation to that of using the given set of holder positions.
        /// </summary>
        public List<HolderPosition> PositionRestrictions { get; set; }

        #endregion Public Properties

        #region Constructors

        public TreatmentTimeCalculator( IMethod method )
        {
            // Because of this cast, any other IMethod implementation throws InvalidCastException
            // here.
            _method = (Method)method;
            _holder = _method.Holder;
        }

        #endregion Constructors

        #region Public Methods & Operators

        public long CalculateTreatmentTime()
        {
            return this.CalculateTreatmentTime( _method.MethodSteps );
        }

        private long CalculateTreatmentTime( IEnumerable<IStep> steps )
        {
            return steps.Sum( step => this.CalculateTreatmentTime( step ) );
        }

        public long CalculateTreatmentTime( IStep step )
        {
            // The concrete classes are tested before the interfaces, so a step that matches
            // several checks uses the first one, and a step of any other type adds 0.
            if ( step is RepeatStep )
                return this.CalculateTreatmentTime( (RepeatStep)step );
            if ( step is ProcessStep )
                return this.CalculateTreatmentTime( (ProcessStep)step );
            if ( step is ITreatmentStep )
                return this.CalculateTreatmentTime( (ITreatmentStep)step );
            if ( step is IScanStep )
                return this.CalculateTreatmentTime( (IScanStep)step );
            if ( step is IDelayStep )
                return this.CalculateTreatmentTime( (IDelayStep)step );

            return 0;
        }

        public long CalculateTreatmentTime( RepeatStep step )
        {
            // Nested repeats multiply. For example, 3 iterations of inner steps that sum to 2000
            // ms give 6000 ms.
            return step.Iterations * this.CalculateTreatmentTime( step.InnerSteps );
        }

        public long CalculateTreatmentTime( ProcessStep step )
        {
            int iterations = step.SampleLocations.Count;

            // A null or empty restriction list means no restriction, so every sample location
            // counts.
            if ( PositionRestrictions != null && PositionRestrictions.Count > 0 )
            {
                iterations = MethodParser.FilterProcessStepLocations( step, PositionRestrictions ).Count;
            }

            // For example, 4 kept locations with inner steps totalling 1500 ms give 6000 ms.
            return iterations * this.CalculateTreatmentTime( step.InnerSteps );
        }

        public long CalculateTreatmentTime( ITreatmentStep step )
        {
            return Conversions.SecondsToMilliseconds(step.Duration);
        }

        public long CalculateTreatmentTime( IDelayStep step )
        {
            return Conversions.SecondsToMilliseconds(step.Duration);
        }

        public long CalcOverheadIntroducedByMotionTiming(float speed)
        {

            if ( InstrumentConfiguration.Instrument_ScanUsesMotionForTiming )
            {
                // With speed 50 this is 2500 + 50 / 25 = 2502 ms, and Convert.ToInt64 rounds any
                // fractional part to the nearest integer.
                return Convert.ToInt64(
                    SCAN_OVERHEAD_INTRODUCED_BY_MOTION_TIMING + ( speed / 25d ) );
            }
            return 0;
        }

        public long CalculateTreatmentTime( IScanStep step )
        {
            // If we have some position restrictions and if we can't find an adjusted start and end position for our scan then skip this scan.
            HolderPosition start = step.StartPosition;
            HolderPosition end = step.EndPosition;
            if ( PositionRestrictions != null && PositionRestrictions.Count > 0 )
            {
                bool found = MethodParser.FilterScanStepLocations( step, PositionRestrictions, out start, out end );

                // This scan isn't relevant to the given set of positions, so don't include it in the time calculation
                if ( !found )
                    return 0;
            }

            // X and Y reversed
            bool isXY = true;

            // Only the first component of each computed position is used, so the distance is
            // measured along that single axis.
            double startPos = InstrumentHelpers.CalculateScanStart( start, _holder, _centerPosition, isXY )[0];
            double endPos = InstrumentHelpers.CalculateScanEnd( end, _holder, _centerPosition, isXY )[0];

            double relevantDistance = Math.Abs( startPos - endPos );

            // The cast truncates the result, so a distance of 10 at speed 5 gives 2000 before the
            // motion overhead is added.
            long time = (long)( ( relevantDistance / step.Speed ) * 1000 );

            return time + CalcOverheadIntroducedByMotionTiming(step.Speed);
        }

        #endregion Public Methods & Operators
    }
}
