/*
 * Code-behind for a WPF user control whose constructor only loads the compiled XAML layout.
 */
using System.Windows.Controls;

namespace Taldarix.Common
{

    /// <summary>
    /// Interaction logic for TimedMessageView.xaml
    /// </summary>
    public partial class TimedMessageView : UserControl
    {
        public TimedMessageView()
        {
            InitializeComponent();
        }
    }
}
