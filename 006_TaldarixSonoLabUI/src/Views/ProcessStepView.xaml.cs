/*
 * Code-behind for the process step editor, which only loads its markup and adds no behaviour in
 * code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using Taldarix.Common;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ProcessStepView.xaml
    /// </summary>
    public partial class ProcessStepView : UserControlViewBase
    {
        public ProcessStepView()
        {
            InitializeComponent();
        }
    }
}
