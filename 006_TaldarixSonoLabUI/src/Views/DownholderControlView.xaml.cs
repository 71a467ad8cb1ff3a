/*
 * Code-behind for the downholder control screen; derives from UserControlViewBase and only loads
 * its XAML in the constructor.
 */
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for DownholderControlView.xaml
    /// </summary>
    public partial class DownholderControlView : UserControlViewBase
    {
        #region Constructors

        public DownholderControlView()
        {
            this.InitializeComponent();
        }

        #endregion

    }
}
