/*
 * Builds the Chiller220 status view from its markup through InitializeComponent; the code-behind
 * adds no handlers or state of its own.
 */
using Taldarix.SonoLab.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for Chiller220StatusView.xaml
    /// </summary>
    public partial class Chiller220StatusView : UserControl
    {
        public Chiller220StatusView()
        {
            InitializeComponent();
        }
    }
}
