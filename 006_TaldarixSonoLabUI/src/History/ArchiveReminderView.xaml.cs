/*
 * Code-behind for a WPF user control that only loads its markup layout and holds no state or
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.History
{
    /// <summary>
    /// Interaction logic for ArchiveReminderView.xaml
    /// </summary>
    public partial class ArchiveReminderView : UserControl
    {
        public ArchiveReminderView()
        {
            InitializeComponent();
        }
    }
}
