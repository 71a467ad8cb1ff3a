/*
 * Code-behind for the scan step editor, which only loads its markup and keeps no state or handlers
 * in code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using Taldarix.Common;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ScanStepView.xaml
    /// </summary>
    public partial class ScanStepView : UserControlViewBase
    {
        public ScanStepView()
        {
            InitializeComponent();
        }
    }
}
