/*
 * Loads a markup-defined WPF control layout; the control adds no state, events or logic of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.History
{
    /// <summary>
    /// Interaction logic for DelayStepDetailView.xaml
    /// </summary>
    public partial class DelayStepDetailView : UserControl
    {
        public DelayStepDetailView()
        {
            InitializeComponent();
        }
    }
}
