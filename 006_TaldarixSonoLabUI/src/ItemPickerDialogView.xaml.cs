/*
 * Code-behind for the picker dialog's list. Its one handler runs on every change of the list's
 * selection and scrolls the newly selected item into view, so a selection far down a long list can
 * be seen.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI
{
    /// <summary>
    /// Interaction logic for ItemPickerDialogView.xaml
    /// </summary>
    public partial class ItemPickerDialogView : UserControl
    {
        private ILogger _logger = Common.LoggerManager.GetLogger();

        public ItemPickerDialogView()
        {
            InitializeComponent();
        }

        //Ensures that the item list is always scrolled to where the currently selected item is.
        //Rather than always at the top.
        private void ItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            itemsList.ScrollIntoView(itemsList.SelectedItem);
        }
    }
}
