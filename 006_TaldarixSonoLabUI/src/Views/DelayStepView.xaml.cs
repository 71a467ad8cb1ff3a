/*
 * Code-behind for the delay step editor, which only loads its markup and adds no behaviour in
 * code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using Taldarix.Common;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DelayStepView.xaml
    /// </summary>
    public partial class DelayStepView : UserControlViewBase
    {
        public DelayStepView()
        {
            InitializeComponent();
        }
    }
}
