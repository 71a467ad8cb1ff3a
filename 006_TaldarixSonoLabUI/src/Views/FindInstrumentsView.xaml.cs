/*
 * Caches the view model whenever the data context changes and forwards grid selection changes to
 * it. Outside the designer, loading queues the discovered-instrument population at ContextIdle
 * priority, so it runs after higher-priority dispatcher work such as layout and rendering.
 */
using System.Windows;
using System.Windows.Controls;

using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for FindInstrumentsView.xaml
    /// </summary>
    public partial class FindInstrumentsView : UserControl
    {
        private FindInstrumentsViewModel _viewModel;

        public FindInstrumentsView()
        {
            InitializeComponent();

            this.DataContextChanged += FindInstrumentsView_DataContextChanged;
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // The call is queued rather than made directly, so loading returns first and the
                // population runs later on the same dispatcher.
                this.Dispatcher.BeginInvoke(() => ((FindInstrumentsViewModel)this.DataContext).PopulateDiscoveredInstruments(), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
        }

        private void FindInstrumentsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewModel = DataContext as FindInstrumentsViewModel;
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.SelectionChanged();
        }
    }
}
