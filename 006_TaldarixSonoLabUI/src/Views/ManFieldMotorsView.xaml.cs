/*
 * Code-behind for the motors manual page that passes two view events to its view model through the
 * dispatcher at ContextIdle, so each call runs after pending layout and rendering. Loading
 * activates the tab when the view model reports ActiveControl, and becoming visible refreshes the
 * tab display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    public partial class ManFieldMotorsView : UserControl
    {
      public ManFieldMotorsView()
      {
        InitializeComponent();
      }

      private void OnControlLoaded(object sender, RoutedEventArgs e)
      {
        if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
        {
          if (((ManFieldMotorsViewModel)DataContext).ActiveControl)
          {
            // The lambda reads DataContext again when it runs, not when it is queued.
            Dispatcher.BeginInvoke(() => ((ManFieldMotorsViewModel)DataContext).ActivateTab(),
                                    System.Windows.Threading.DispatcherPriority.ContextIdle, null);
          }
        }

      }

      private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
        if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) return;
        if (DataContext == null) return;
        var isVisible = (bool)e.NewValue;
        if (!isVisible) return;

        ManFieldMotorsViewModel vm = (ManFieldMotorsViewModel)DataContext;
        if (vm != null)
        {
          Dispatcher.BeginInvoke(new Action(() => vm.UpdateTabUI()),  System.Windows.Threading.DispatcherPriority.ContextIdle, null);
        }
      }


    }
}
