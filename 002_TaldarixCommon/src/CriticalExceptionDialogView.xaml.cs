/*
 * Code-behind for the critical exception dialog view; it only loads the content defined in XAML
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Taldarix.Common
{
    /// <summary>
    /// Interaction logic for CriticalExceptionDialogView.xaml
    /// </summary>
    public partial class CriticalExceptionDialogView : UserControl
    {
        public CriticalExceptionDialogView()
        {
            InitializeComponent();
        }
    }
}
