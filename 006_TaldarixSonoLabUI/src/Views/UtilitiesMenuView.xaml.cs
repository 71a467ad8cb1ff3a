/*
 * Code-behind for the utilities menu view that only loads its XAML-defined content.
 */
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for UtilitiesMenuView.xaml
    /// </summary>
    public partial class UtilitiesMenuView : UserControlViewBase
    {
      public UtilitiesMenuView()
      {
        InitializeComponent();
      }
    }
}
