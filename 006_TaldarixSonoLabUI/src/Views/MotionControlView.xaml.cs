/*
 * Code-behind for the motion control dialog content, which only loads its markup and keeps no
 * state or handlers.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using Taldarix.Common;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MotionControlView.xaml
    /// </summary>
    public partial class MotionControlView : UserControlViewBase
    {
        public MotionControlView()
        {
            InitializeComponent();
        }
    }
}
