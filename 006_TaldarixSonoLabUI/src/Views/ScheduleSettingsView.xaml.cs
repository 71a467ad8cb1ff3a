/*
 * Code-behind for a reusable schedule settings control that adds no behaviour beyond loading its
 * XAML-defined content.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    // <summary> Reusable user control for editing / defining schedule settings. This is separate from the <see cref="ScheduleSettingsEditorView"/> so that other windows / views can reference it.</summary>
    public partial class ScheduleSettingsView : UserControl
    {
      public ScheduleSettingsView()
      {
        InitializeComponent();
      }
    }
}
