/*
 * Code-behind for the message box view; its layout and bindings are defined entirely in XAML.
 */
using System.Windows.Controls;

namespace Taldarix.Common
{
    /// <summary>
    /// Interaction logic for MessageBoxView.xaml
    /// </summary>
    public partial class MessageBoxView : UserControl
    {
        public MessageBoxView()
        {
            InitializeComponent();
        }
    }
}
