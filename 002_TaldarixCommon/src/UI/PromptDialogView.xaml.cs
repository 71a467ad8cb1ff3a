/*
 * Code-behind for the prompt dialog view; it only loads its XAML content.
 */
namespace Taldarix.Common.UI
{
    /// <summary>
    /// Interaction logic for PromptDialogView.xaml
    /// </summary>
    public partial class PromptDialogView
    {
        public PromptDialogView()
        {
            InitializeComponent();
        }
    }
}
