/*
 * Wraps one stored cluster instrument as a bindable item for the administration screen's
 * instrument buttons. The constructor reads the instrument's name, type, controller addresses,
 * port and serial number once, and each setter raises change notification through SetProperty.
 * IsSelected belongs to the view alone and starts false. When serialized with Newtonsoft.Json, the
 * serial number and the button title are left out.
 */
using System;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.Cluster;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ClusterInstrumentViewModel : ViewModelBase
    {
        private string _name;
        private InstrumentType _instrumentType;
        private string _acousticController_IP;
        private string _motionController_IP;
        private string _rfidController_IP;
        private string _api_Port;
        private string _instrumentSN;
        private bool _isSelected;


        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public InstrumentType InstrumentType { get => _instrumentType; set => SetProperty(ref _instrumentType, value); }
        public string AcousticController_IP { get => _acousticController_IP; set => SetProperty(ref _acousticController_IP, value); }
        public string MotionController_IP { get => _motionController_IP; set => SetProperty(ref _motionController_IP, value); }
        public string RFIDController_IP { get => _rfidController_IP; set => SetProperty(ref _rfidController_IP, value); }
        public string API_Port { get => _api_Port; set => SetProperty(ref _api_Port, value); }

        [Newtonsoft.Json.JsonIgnore]
        public string InstrumentSN { get => _instrumentSN; set => SetProperty(ref _instrumentSN, value); }

        public bool IsSelected { get => _isSelected; set { SetProperty(ref _isSelected, value); } }

        /// <summary>
        /// Computed on each read and kept in no field. When the configuration flag is set, for an
        /// instrument named Unit1 of type X it gives "Unit1", a line break, then "[X]"; otherwise
        /// it gives just "Unit1".
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string InstrumentButtonTitle {
            get
            {
                if (InstrumentConfiguration.Taldarix_IncludeML230InCluster)
                    return Name + Environment.NewLine + "[" + InstrumentType + "]";
                else
                    return Name;
            }
        }

        /// <summary>
        /// The values are copied once here; a list refresh builds new items rather than updating
        /// existing ones.
        /// </summary>
        public ClusterInstrumentViewModel(ClusterInstrument clusterInstrument)
        {
            Name = clusterInstrument.Name;
            InstrumentType = clusterInstrument.InstrumentType;

            AcousticController_IP = clusterInstrument.AcousticController_IP;
            MotionController_IP = clusterInstrument.MotionController_IP;
            RFIDController_IP = clusterInstrument.RFIDController_IP;
            API_Port = clusterInstrument.API_Port;

            InstrumentSN = clusterInstrument.InstrumentSN;
        }
    }
}
