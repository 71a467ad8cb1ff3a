/*
 * Code-behind for the splash screen, holding no logic beyond building its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.UI.ViewModels;
using Taldarix.Common;
using System.Windows.Threading;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for SplashScreenView.xaml
    /// </summary>
    public partial class SplashScreenView : UserControl
    {
        /// <summary>
        /// Builds only the XAML-defined visual tree; no handlers are attached.
        /// </summary>
        public SplashScreenView()
        {
            InitializeComponent();
        }
    }
}
