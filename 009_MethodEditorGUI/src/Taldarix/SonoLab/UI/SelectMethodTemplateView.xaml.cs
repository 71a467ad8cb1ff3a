/*
 * Code-behind for a user control whose whole layout comes from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI
{
    /// <summary>
    /// SelectMethodTemplateView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMethodTemplateView : UserControl
    {
        public SelectMethodTemplateView()
        {
            // Builds the markup-defined content; without this call the control stays empty.
            InitializeComponent();
        }

    }
}
