/*
 * Code-behind for the motion manual page that, once loaded outside the designer, queues the view
 * model's ActivateTab at ContextIdle, after pending layout and rendering, but only when
 * ActiveControl is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    public partial class ManFieldMotionView : UserControl
    {
      public ManFieldMotionView()
      {
        InitializeComponent();
      }

      private void OnControlLoaded(object sender, RoutedEventArgs e)
      {
        if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
        {
            if (((ManFieldMotionViewModel)DataContext).ActiveControl)
            {
                Dispatcher.BeginInvoke(() => ((ManFieldMotionViewModel)DataContext).ActivateTab(),
                                        System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
        }

      }
    }
}
