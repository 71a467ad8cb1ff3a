/*
 * Code-behind for the dialog of up to three large buttons; the markup binds everything to
 * BigButtonsViewModel, and DialogBoxManager finds this view by the view model's name.
 */
using System.Windows.Controls;

namespace Taldarix.Common.UI
{
    /// <summary>
    /// Interaction logic for BigButtonsView.xaml
    /// </summary>
    public partial class BigButtonsView : UserControl
    {
        public BigButtonsView()
        {
            InitializeComponent();
        }
    }
}
