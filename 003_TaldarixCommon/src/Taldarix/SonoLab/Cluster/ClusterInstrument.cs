using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.Cluster
{
    /// <summary>Container, with some naming conventions, for storing various data about the instruments under central control.</summary>
    public class ClusterInstrument
    {
        /// <summary>Instrument system name</summary>
        public string Name { get; set; }

        public InstrumentType InstrumentType { get; set; }

        /// <summary>Acoustic controller address</summary>
        public string AcousticController_IP { get; set; }

        /// <summary>Motion controller address</summary>
        public string MotionController_IP { get; set; }

        /// <summary>RFID controller address</summary>
        public string RFIDController_IP { get; set; }

        /// <summary>API port</summary>
        public string API_Port { get; set; }

        /// <summary>Serial number will be set at later time</summary>
        public string InstrumentSN { get; set; }

        public ClusterInstrument(string name, string acousticController_IP = "", string motionController_IP = "",
            string rfidController_IP = "", string api_Port = "", InstrumentType instrumentType = InstrumentType.UNKNOWN230)
        {

            Name = name;
            InstrumentType = instrumentType;
            AcousticController_IP = acousticController_IP;
            MotionController_IP = motionController_IP;
            RFIDController_IP = rfidController_IP;
            API_Port = api_Port;


        }
    }
}
