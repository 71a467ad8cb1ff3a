/*
 * Turns engineering tab changes into activate and deactivate calls on the matching view models, so
 * only the visible terminal or state panel is active. The selected index is cast to
 * EngineeringTabs, so the XAML tab order must match the enum values. The index of the previous tab
 * is remembered between events; each change activates the new tab, then deactivates the old one,
 * and then stores the new index.
 */
using System;
using System.ComponentModel;
using System.Drawing;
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
    /// Interaction logic for EngineeringView.xaml
    /// </summary>
    public partial class EngineeringView : UserControl
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// A value of -1 means no tab has been handled yet, so there is nothing to deactivate.
        /// </summary>
        private int _lastSelectedIndex = -1;

        public EngineeringView()
        {
            InitializeComponent();
        }

        private void EngineeringTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                //Don't execute during design-time.
                if (DesignerProperties.GetIsInDesignMode(this))
                    return;

                // A direct cast throws InvalidCastException if the DataContext is another type;
                // the exception surfaces through the surrounding handler.
                var viewModel = (EngineeringViewModel) DataContext;
                var selectedIndex = (sender as TabControl).SelectedIndex;

                // Don't fire twice if we reselect the same tab
                if (selectedIndex == _lastSelectedIndex) return;
                
                // The cast is by position: tab index 2 maps to the enum member with value 2, and
                // an undefined value falls to the default case.
                var tab = (EngineeringTabs) selectedIndex;

                var tabName = Enum.GetName(typeof(EngineeringTabs), tab);
                UILogger.LogValue(UICommand.Engineering_SelectTab, tabName);

                switch (tab)
                {
                    case EngineeringTabs.Terminal230:
                        viewModel.FirmwareTerminal230VM.ActivateTab();
                        break;
                    case EngineeringTabs.Terminal220:
                        viewModel.FirmwareTerminal220VM.ActivateTab();
                        break;
                    case EngineeringTabs.Galil:
                        // The null-conditional calls skip view models that are absent; the two
                        // firmware terminals are called without this check.
                        viewModel.GalilTerminalVM?.ActivateTab();
                        break;
                    case EngineeringTabs.State:
                        viewModel.StateViewVM?.ActivateTab();
                        break;
                    case EngineeringTabs.ConfigEditor:
                        viewModel.ConfigSettingsVM?.ActivateTab();
                        break;
                    default:
                        break;
                }

                // Deactivate the previous tab
                if (_lastSelectedIndex != -1)
                {
                    // Example: moving from Terminal230 to State first activates State, then
                    // deactivates Terminal230, and then stores State's index.
                    switch ((EngineeringTabs) _lastSelectedIndex)
                    {
                        case EngineeringTabs.Terminal230:
                            viewModel.FirmwareTerminal230VM.DeactivateTab();
                            break;
                        case EngineeringTabs.Terminal220:
                            viewModel.FirmwareTerminal220VM.DeactivateTab();
                            break;
                        case EngineeringTabs.Galil:
                            viewModel.GalilTerminalVM?.DeactivateTab();
                            break;
                        case EngineeringTabs.State:
                            viewModel.StateViewVM?.DeactivateTab();
                            break;
                    }
                }

                // This is stored only after both switches finish, so an exception leaves the
                // previous index in place.
                _lastSelectedIndex = selectedIndex;

            }, _logger);
        }
    }
}
