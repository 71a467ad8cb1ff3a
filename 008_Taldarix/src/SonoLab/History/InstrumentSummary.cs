/*
 * Plain data holder for an instrument's model, serial number and cluster name, its controller,
 * power and motion board identifiers and firmware versions, its transducer efficiency, frequency
 * and impedance, and its ramp-up times. It has settable properties only; MethodRunSummary creates
 * an empty one when it is built from a method.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
    public class InstrumentSummary : IInstrumentSummary
    {
        public string InstrumentModel { get; set; }
        public string InstrumentSerialNumber { get; set; }
        public string ClusterInstrumentName { get; set; }
        public string ControllerBoardSerialNumber { get; set; }
        public string ControllerBoardVersion { get; set; }
        public string ControllerBoardFirmwareVersion { get; set; }
        public float AcousticEfficiency { get; set; }
        public float TransducerCenterFrequency { get; set; }
        public float TransducerImpedance { get; set; }
        public string PowerBoardSerialNumber { get; set; }
        public string PowerBoardVersion { get; set; }
        public string PowerBoardFirmwareVersion { get; set; }
        public string MotionFirmwareVersion { get; set; }
        public float StartRampupTimePIP { get; set; }
        public float StartRampupTimeDF { get; set; }
    }
}
