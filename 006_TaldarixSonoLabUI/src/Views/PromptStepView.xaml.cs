/*
 * Code-behind for the prompt step editor, which only loads its markup and adds no behaviour in
 * code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using Taldarix.Common;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PromptStepView.xaml
    /// </summary>
    public partial class PromptStepView : UserControlViewBase
    {
        public PromptStepView()
        {
            InitializeComponent();
        }
    }
}
