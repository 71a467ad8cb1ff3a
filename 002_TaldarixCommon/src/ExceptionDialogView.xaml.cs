/*
 * Code-behind for the exception dialog view; deriving from UserControlViewBase lets its view model
 * ask for the view to be brought into view.
 */
namespace Taldarix.Common
{
    /// <summary>
    /// Interaction logic for ExceptionDialogView.xaml
    /// </summary>
    public partial class ExceptionDialogView : UserControlViewBase
    {
        public ExceptionDialogView()
        {
            InitializeComponent();
        }
    }
}
