/*
 * Backs the Downholder tab of the manual field-service screen with the downholder's open, close
 * and refresh commands.
 */
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class ManFieldDownholderViewModel : ViewModelBase
    {
        public ManFieldDownholderViewModel(DownholderControlViewModel downholderControlVM)
        {
            DownholderControlVM = downholderControlVM;
        }

        public DownholderControlViewModel DownholderControlVM { get; private set; }
    }
}
