/*
 * When the service screen loads outside the designer, queues ActivateTab on its view model, but
 * only if that model's ActiveControl is true at that moment.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for ManFieldServiceView.xaml
    /// </summary>
    public partial class ManFieldServiceView : UserControl
    {
        public ManFieldServiceView()
        {
            this.InitializeComponent();
        }

        #region Event Handlers

        #region OnControlLoaded
        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Checked once at load, so ActiveControl turning true later triggers nothing here;
                // DataContext must be a ManFieldServiceViewModel or the cast throws.
                if (((ManFieldServiceViewModel)this.DataContext).ActiveControl)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => ((ManFieldServiceViewModel)this.DataContext).ActivateTab()), DispatcherPriority.ContextIdle);
                }
            }
        }

        #endregion OnControlLoaded

        #endregion Event Handlers
    }
}
