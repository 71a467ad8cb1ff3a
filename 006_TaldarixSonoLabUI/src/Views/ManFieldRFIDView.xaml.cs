/*
 * Code-behind for the tag-reader manual page, where both handlers return at once when
 * InstrumentConfiguration.RFID_Supported is false. Otherwise, loading activates the tab if the
 * view model is active and sets up the first tab stop. Becoming visible queues a refresh of the
 * tab display. View-model calls run at ContextIdle, after pending layout and rendering.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Taldarix.Common;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    public partial class ManFieldRFIDView : UserControl
    {
      public ManFieldRFIDView()
      {
        InitializeComponent();
      }

      private void OnControlLoaded(object sender, RoutedEventArgs e)
      {
        if (!InstrumentConfiguration.RFID_Supported) return;
        if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
        {
            if (((ManFieldRFIDViewModel)DataContext).ActiveControl)
            {
                Dispatcher.BeginInvoke(() => ((ManFieldRFIDViewModel)DataContext).ActivateTab(),
                                        System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
            //hide the first tab stop in the Gen2
            firstTabStop.IsEnabled = InstrumentConfiguration.Instrument_IsTouchScreen;
            // With a touch screen the stop is enabled and Visible. Otherwise it is disabled and
            // Hidden, which still keeps its layout space, unlike Collapsed.
            firstTabStop.Visibility = InstrumentConfiguration.Instrument_IsTouchScreen ? Visibility.Visible : Visibility.Hidden;
        }

      }

      private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
          if (!InstrumentConfiguration.RFID_Supported) return;
          if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) return;
          if (DataContext == null) return;
          var isVisible = (bool)e.NewValue;
          if (!isVisible) return;

          ManFieldRFIDViewModel vm = (ManFieldRFIDViewModel)DataContext;
          if (vm != null)
          {
              Dispatcher.BeginInvoke(new Action(() => vm.UpdateTabUI()), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
          }
      }

    }
}
