/*
 * Code-behind for the motion jog panel: it builds the XAML, then runs a motion-binding step that
 * currently does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.Common;
using Taldarix.SonoLab.UI.Properties;
using System.Windows.Threading;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for JogControlView.xaml
    /// </summary>
    public partial class JogControlView : UserControl
    {
        public JogControlView()
        {
            InitializeComponent();

            // Runs after InitializeComponent so that any named XAML elements exist when bindings
            // are applied.
            ApplyBindingsForMotionSystem();
        }

        void ApplyBindingsForMotionSystem()
        {
        }

    }
}
