/*
 * Backs the About tab: the application's version and the instrument's model, serial numbers and
 * firmware versions, read from the instrument each time the tab is shown.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        private IInstrument _instrument;

        public AboutViewModel(IInstrument instrument)
        {
            _instrument = instrument;
        }

        public string ApplicationVersion => Standards.Instance.ApplicationVersionFull;
        public string InstrumentModel => _instrument.InstrumentModel;
        public string InstrumentSerialNumber => _instrument.InstrumentSerialNumber;
        public string ControllerSerialNumber => _instrument.ControllerSerialNumber;
        public string ControllerFirmwareVersion => _instrument.ControllerFirmwareVersion;
        public string PowerBoardFirmwareVersion => _instrument.PowerBoardFirmwareVersion;

        public override void OnLoaded()
        {
            base.OnLoaded();
            RaisePropertyChanged(string.Empty);
        }
    }
}
