/*
 * Keeps the terminal log scrolled to its newest entry by scrolling the viewer to the bottom
 * whenever items are added to the list box.
 */
using System.Collections.Specialized;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for GalilTerminalView.xaml
    /// </summary>
    public partial class GalilTerminalView : UserControl
    {
        public GalilTerminalView()
        {
            // Subscribing must follow InitializeComponent, which creates lbTerminal.
            InitializeComponent();
            ((INotifyCollectionChanged)lbTerminal.Items).CollectionChanged += lbTerminal_CollectionChanged;
        }

        private void lbTerminal_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)     //if we are adding new log items
            {
                TerminalLogScrollViewer.ScrollToBottom();
            }
        }
    }
}
