/*
 * Forwards actions from the cluster settings view to the ClusterSettingsViewModel held in
 * DataContext. The cached field follows every DataContext change, so the selection and
 * double-click handlers reach the current view model, while loading queues the instrument list
 * fill.
 */
using Taldarix.SonoLab.UI.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for ClusterSettingsView.xaml
    /// </summary>
    public partial class ClusterSettingsView : UserControl
    {
        private ClusterSettingsViewModel _viewModel;

        public ClusterSettingsView()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ClusterSettings_DataContextChanged);
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // The fill is queued at ContextIdle priority so that it runs after pending layout and
            // input work; the cast reads DataContext when the queued action runs.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Do some stuff, but not at design time...
                Dispatcher.BeginInvoke(new Action(() => ((ClusterSettingsViewModel)DataContext).PopulateClusterInstruments()), System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }

        void ClusterSettings_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // as yields null when the new context is not a ClusterSettingsViewModel.
            _viewModel = this.DataContext as ClusterSettingsViewModel;
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.SelectionChanged();
        }

        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click renames only when OneItemSelected returns true.
            if (_viewModel.OneItemSelected())
            {
                _viewModel.RenameInstrument();
            }
        }

    }
}
