/*
 * Holds one instrument's identification and calibration values as plain settable properties. It
 * does no validation and sets no defaults of its own. Until a caller fills them, strings and
 * coordinates are null and numbers and the flag are zero or false.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class BoardSettings
    {
        public string InstrumentModel { get; set; }
        public string InstrumentSN { get; set; }
        public string DegasPumpSN { get; set; }
        public string ControllerBoardSN { get; set; }
        /// <summary>
        /// CenterPosition and FactoryCenterPosition are separate properties, so assigning one
        /// leaves the other unchanged.
        /// </summary>
        public ICoordinate CenterPosition { get; set; }
        public ICoordinate FactoryCenterPosition { get; set; }
        public ICoordinate LoadPosition { get; set; }
        public string TransducerSN { get; set; }
        public float TransducerCenterFrequency { get; set; }
        public float TransducerImpedance { get; set; }
        public float TransducerAcousticEfficiency { get; set; }
        public float CalibrationImpedance { get; set; }
        public float FreqHoppingExcursion { get; set; }
        public float FreqHoppingPeriod { get; set; }
        public bool FreqHoppingMultiStepped { get; set; }
        /// <summary>
        /// The gain and offset values come in matched pairs. This class only stores them and never
        /// applies them to any reading.
        /// </summary>
        public float IntensityScaleGain { get; set; }
        public float IntensityScaleOffset { get; set; }
        public float VoltageAdjustDacGain { get; set; }
        public float VoltageAdjustDacOffset { get; set; }
        public float ISquaredADCGain { get; set; }
        public float ISquaredADCOffset { get; set; }
        public float VoltageAdjustAdcGain { get; set; }
        public float VoltageAdjustAdcOffset { get; set; }
        public float RfPowerADCGain { get; set; }
        public float RfPowerADCOffset { get; set; }
        public string PowerBoardSN { get; set; }
        public float InputPowerAdcGain { get; set; }
        public float InputPowerAdcOffset { get; set; }
    }
}
