using System.Collections.Generic;
using System.Linq;

using Taldarix.Common.Configuration;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class E220XConfiguration
    {
        public static void SetInstrumentOverrides()
        {
            E220PlusConfiguration.SetInstrumentOverrides();

            InstrumentConfiguration.Instrument = InstrumentType.E220X;		// as with all configration overides, this overrides another
            
            // this attribute tells the Motion server that while it should wait
            // for motion to stop, this instrument does not have the ability to tell
            // SonoLab when the scan is done - this means it will time the Scan for
            // Duration(from PScans), plus 8% for deceleration plus one second for
            // overhead, before continuing
            InstrumentConfiguration.Instrument_ScanUsesMotionForTiming = true;

            // instrument width and length are used for checking Scan X and Y bounds
            InstrumentConfiguration.Instrument_TankWidthInMm = 254;
            InstrumentConfiguration.Instrument_TankLengthInMm = 254;

            InstrumentConfiguration.Motion_ForwardLimits = new List<double> { 101, 100, 0.5, 116 };     // define maximum range

            // define maximum reverse limits
            InstrumentConfiguration.Motion_ReverseLimits = new List<double> { -0.5, -0.5, -100, -0.5 };

            // define load and service positions
            InstrumentConfiguration.Motion_LoadPosition = new Coordinate(new double[] { 98, 0.5, -38, 0 });
            InstrumentConfiguration.Motion_ServicePosition = new Coordinate(new double[] { 1.2, 1.2, 0, 107 }); 

            // define encoders
            InstrumentConfiguration.Motion_EncoderInstalled = new List<double> { 1, 1, 1, 0 };
        }
    }
}
