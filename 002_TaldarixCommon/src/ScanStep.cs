/*
 * Defines a scan across a range of plate columns, with pulse settings inherited from AFAStep, a
 * scan speed and B-axis dithering. StartPosition and EndPosition bound the range; SampleColumns
 * expands it column by column, and GetPositions passes it to HolderPositionHelper.
 */
using System;
using System.Collections.Generic;
using Taldarix.Common.Interfaces;
using System.Xml.Serialization;

namespace Taldarix.Common
{
    public class ScanStep : AFAStep, IScanStep
    {
        [Parameter("Scan.Speed")]
        public float Speed { get; set; }
        [Parameter("Scan.BDitherRadius")]
        public float BDitherRadius { get; set; }
        [Parameter("Scan.DitherSpeed")]
        public float DitherSpeed { get; set; }

        public bool HasDithering
        {
            // Needs both a positive dither speed and a positive B radius.
            get => DitherSpeed > 0f && BDitherRadius > 0f;
        }

        public ScanDirection ScanDirection { get; set; }

        /// <summary>
        /// Sample columns from start (leftmost, inclusive) to end (rightmost, inclusive).
        /// </summary>
        [XmlIgnore]
        public List<HolderPosition> SampleColumns 
        {
            get
            {
                var samples = new List<HolderPosition>();
                // Gives an empty list when either end is the degas position. A start of A3 and an
                // end of A5 give one position each for columns 3, 4 and 5, and a start column past
                // the end column also gives an empty list.
                if (StartPosition != HolderPosition.DegasPosition && EndPosition != HolderPosition.DegasPosition)
                {
                    var startColumn = StartPosition.GetColumnNumber();
                    var endColumn = EndPosition.GetColumnNumber();
                    for (var column = startColumn; column <= endColumn; column++)
                    {
                        var holderPosition = HolderPositionHelper.ColumnNumberToHolderPosition(column);
                        samples.Add(holderPosition);
                    }
                }
                return samples;
            }
        }

        /// <summary>
        /// Together with EndPosition, the defaults cover A1 to A12 when nothing else is set.
        /// </summary>
        public HolderPosition StartPosition { get; set; } = HolderPosition.A1;

        public HolderPosition EndPosition { get; set; } = HolderPosition.A12;

        public ScanStep()
        {
            ID = Guid.NewGuid();
            Speed = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "Speed"));
            PIP = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "PIP"));
            CPB = (uint)Convert.ToInt32(TagLookup.Singleton.GetDefault(this, "CPB"));
            DF = (uint)Convert.ToInt32(TagLookup.Singleton.GetDefault(this, "DF"));
            BDitherRadius = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "BDitherRadius"));
            DitherSpeed = Convert.ToSingle(TagLookup.Singleton.GetDefault(this, "DitherSpeed"));

            ScanDirection = ScanDirection.Forward;
        }

        /// <summary>
        /// Leaves ScanDirection at the enum's default value, whereas the parameterless constructor
        /// sets Forward explicitly.
        /// </summary>
        public ScanStep(float pip, uint dutyFactor, uint cycles, float speed, float bDitherRadius, float ditherSpeed, HolderPosition start, HolderPosition end)
        {
            ID = Guid.NewGuid();
            PIP = pip;
            DF = dutyFactor;
            CPB = cycles;
            Speed = speed;
            BDitherRadius = bDitherRadius;
            DitherSpeed = ditherSpeed;
            StartPosition = start;
            EndPosition = end;
        }

        public override IEnumerable<HolderPosition> GetPositions()
        {
            return HolderPositionHelper.GetColumnRange(StartPosition, EndPosition);
        }
    }
}
