/*
 * Code-behind for the API IP address editor; it derives from UserControlViewBase and only loads
 * XAML.
 */
using System.Windows.Controls;
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for EditAPIIPAddressView.xaml
    /// </summary>
    public partial class EditAPIIPAddressView : UserControlViewBase
    {
        public EditAPIIPAddressView()
        {
            this.InitializeComponent();
        }
    }
}
