/*
 * Code-behind for the setup manual page, which activates its tab at a different point from the
 * other manual pages. Loading only sets the first tab stop from the touch-screen setting, while
 * every change to visible queues ActivateTab at ContextIdle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Taldarix.Common;
using Taldarix.SonoLab.UI.ViewModels;
using System.ComponentModel;

namespace Taldarix.SonoLab.UI.Views
{
    public partial class ManFieldSetupView : UserControl
    {
      public ManFieldSetupView()
      {
        InitializeComponent();
      }

      private void OnControlLoaded(object sender, RoutedEventArgs e)
      {
          if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
          {
              //hide the first tab stop in the Gen2
              firstTabStop.IsEnabled = InstrumentConfiguration.Instrument_IsTouchScreen;
              // Enabled and Visible on touch screens, otherwise disabled and Hidden.
              firstTabStop.Visibility = InstrumentConfiguration.Instrument_IsTouchScreen ? Visibility.Visible : Visibility.Hidden;
          }

      }

      private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
        var isVisible = (bool)e.NewValue;
        if (isVisible) //if the view is visible, the viewmodel is going to be active
        {
          // The type test skips a null or different DataContext instead of throwing, and this
          // handler has no designer-mode check.
          if (this.DataContext is ManFieldSetupViewModel)
          {
              //send the dispatcher to do this stuff so the view can be rendered properly
              Dispatcher.BeginInvoke(new Action(() => ((ManFieldSetupViewModel)this.DataContext).ActivateTab()),
                                       System.Windows.Threading.DispatcherPriority.ContextIdle, null);
          }
        }
      }
    }
}
