/*
 * Code-behind for the water manual page that, on load outside the designer, queues ActivateTab at
 * ContextIdle when the view model is active, then sets the first tab stop from the touch-screen
 * setting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Taldarix.Common;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    public partial class ManFieldWaterView : UserControl
    {
      public ManFieldWaterView()
      {
        InitializeComponent();
      }

      private void OnControlLoaded(object sender, RoutedEventArgs e)
      {
        if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
        {
            if (((ManFieldWaterViewModel)DataContext).ActiveControl)
            {
                Dispatcher.BeginInvoke(() => ((ManFieldWaterViewModel)DataContext).ActivateTab(),
                                        System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
            //hide the first tab stop in the Gen2
            firstTabStop.IsEnabled = InstrumentConfiguration.Instrument_IsTouchScreen;
            // Touch screens get the stop enabled and Visible; others get it disabled and Hidden,
            // so it keeps its layout space.
            firstTabStop.Visibility = InstrumentConfiguration.Instrument_IsTouchScreen ? Visibility.Visible : Visibility.Hidden;
        }

      }

    }
}
