/*
 * Code-behind for the schedule list: double-clicking a row enters edit mode when the view model
 * allows it, and selection changes make the edit command re-evaluate.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Prism.Commands;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    public partial class ScheduleView : UserControl
    {
      private ScheduleViewModel ScheduleViewModel => (ScheduleViewModel)DataContext;

      public ScheduleView()
      {
        InitializeComponent();
      }
      private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
      {
        if (ScheduleViewModel.EditSelectedScheduleAllowed())
        {
            // enter Edit Mode
            ScheduleViewModel.Edit();
        }
      }
      /// <summary>
      /// Raising CanExecuteChanged again lets controls bound to EditCommand re-query it for the new
      /// selection.
      /// </summary>
      private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
        ScheduleViewModel.EditCommand.RaiseCanExecuteChanged();
      }

    }
}
