/*
 * Code-behind for the method failure dialog's user control; the constructor only loads its XAML,
 * so layout and bindings live in the markup.
 */
using System.Windows.Controls;

namespace Taldarix.Common
{
    // This is a common implementation of a dialog box. It usually serves as an error 
    // message that we want to display to the user. It could have been a message box,
    // but we wanted to have a more contained display and not block any running activity.
    public partial class MethodFailureDialogView : UserControl
    {
		public MethodFailureDialogView()
        {
            InitializeComponent();
        }
    }
}
