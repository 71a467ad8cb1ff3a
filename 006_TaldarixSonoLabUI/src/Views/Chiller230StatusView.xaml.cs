/*
 * Builds the Chiller230 status view from its markup through InitializeComponent; the code-behind
 * adds no handlers or state of its own.
 */
using Taldarix.SonoLab.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for Chiller230StatusView.xaml
    /// </summary>
    public partial class Chiller230StatusView : UserControl
    {
        public Chiller230StatusView()
        {
            InitializeComponent();
        }
    }
}
