/*
 * Code-behind for the about page that resets its scroll position each time the page loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
            // Loaded fires on every display, so the reset repeats each time the page is shown.
            Loaded += AboutView_Loaded;
        }

        private void AboutView_Loaded(object sender, RoutedEventArgs e)
        {
            // If the text falls off the bottom, this will scroll it back to the top
            ScrollViewer.ScrollToTop();
        }
    }
}
