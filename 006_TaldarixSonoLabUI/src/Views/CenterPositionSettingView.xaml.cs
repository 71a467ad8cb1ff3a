/*
 * Builds the center position setting view from its markup through InitializeComponent and adds no
 * logic of its own here.
 */
using System.Windows;
using System.Windows.Controls;


namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for CenterPositionSettingView.xaml
    /// </summary>
    public partial class CenterPositionSettingView : UserControl
    {
        public CenterPositionSettingView()
        {
            InitializeComponent();
        }  
    }
}
