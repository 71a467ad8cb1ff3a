/*
 * Code-behind for the repeat step editor, which only loads its markup and keeps no state or
 * handlers in code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using Taldarix.Common;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for RepeatStepView.xaml
    /// </summary>
    public partial class RepeatStepView : UserControlViewBase
    {
        public RepeatStepView()
        {
            InitializeComponent();
        }
    }
}
