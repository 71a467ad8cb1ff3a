/*
 * Loads the embedded folder picker markup and forwards double-clicks on its folder list to the
 * SelectFolderViewModel held as data context.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using System.Windows.Controls;
    using System.Windows.Input;
    using ViewModels;

    /// <summary>
    /// Interaction logic for SelectFolderEmbeddedView.xaml
    /// </summary>
    public partial class SelectFolderEmbeddedView : UserControl
    {
        public SelectFolderEmbeddedView()
        {
            InitializeComponent();
        }

        private void Folders_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The type pattern skips the call when DataContext is null or of another type, so the
            // double-click is then ignored.
            if (this.DataContext is SelectFolderViewModel Model)
            {
                Model.HandleDoubleClick();
            }
        }
    }
}
