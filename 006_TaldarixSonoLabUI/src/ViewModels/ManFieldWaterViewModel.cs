/*
 * Backs the Water tab of the manual field-service screen: fill, circulate, drain, standby and
 * water-flow off through the water control commands, and the chiller's status.
 */
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ManFieldWaterViewModel : ViewModelBase
    {
        public ManFieldWaterViewModel(WaterControlViewModel waterControlVM, Chiller230StatusViewModel chillerStatusVM)
        {
            WaterControlVM = waterControlVM;
            ChillerStatusVM = chillerStatusVM;
        }

        public WaterControlViewModel WaterControlVM { get; private set; }
        public Chiller230StatusViewModel ChillerStatusVM { get; private set; }

        public bool ActiveControl { get; set; }

        public void ActivateTab()
        {
            ActiveControl = true;
        }

        public void DeactivateTab()
        {
            ActiveControl = false;
        }
    }
}
