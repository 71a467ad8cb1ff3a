/*
 * Loads the folder picker markup and forwards double-clicks on its folder list to the
 * SelectFolderViewModel set as data context.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using System.Windows.Controls;
    using System.Windows.Input;
    using ViewModels;

    /// <summary>
    /// Interaction logic for SelectFolderView.xaml
    /// </summary>
    public partial class SelectFolderView : UserControl
    {
        public SelectFolderView()
        {
            InitializeComponent();
        }

        private void Folders_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The type pattern skips the call when DataContext is null or not that view model, so
            // nothing happens then.
            if (this.DataContext is SelectFolderViewModel Model)
            {
                Model.HandleDoubleClick();
            }
        }
    }
}
