/*
 * Hides a text box's context menu while the logging view model's MRU list is empty; otherwise the
 * view only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for LoggingControlView.xaml
    /// </summary>
    public partial class LoggingControlView : UserControl
    {
        #region Constructors

        public LoggingControlView()
        {
            this.InitializeComponent();
        }
        #endregion
        
        private void TextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var textBox = e.Source as FrameworkElement;
            var service = (LoggingControlViewModel)textBox.DataContext;
            // A null DataContext leaves the menu to open as usual.
            if (service is null) return;

            if (service.MRU.Count == 0)
            {
                // Marking the opening event handled cancels the menu, so no empty menu appears.
                e.Handled = true;
            }
        }
    }
}
