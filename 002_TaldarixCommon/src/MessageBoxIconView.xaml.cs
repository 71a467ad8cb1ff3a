/*
 * Code-behind for the message box icon user control; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace Taldarix.Common
{
    /// <summary>
    /// Interaction logic for MessageBoxIconView.xaml
    /// </summary>
    public partial class MessageBoxIconView : UserControl
    {
        public MessageBoxIconView()
        {
            InitializeComponent();
        }
    }
}
