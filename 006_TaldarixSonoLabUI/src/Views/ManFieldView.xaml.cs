/*
 * Code-behind for a tab control: when the selected tab changes, it activates the view model of the
 * new tab and then deactivates the view model of the tab that was showing before. The field
 * _lastSelectedIndex links each change to the one before it, so the handler knows which tab to
 * deactivate. The whole handler runs inside ExceptionHandler, which uses the static logger.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;
using Taldarix.SonoLab.UI.ViewModels;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for ManFieldView.xaml
    /// </summary>
    public partial class ManFieldView : UserControl
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// ManFieldView constructor
        /// </summary>
        public ManFieldView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Index of the tab handled last; -1 means no tab has been handled yet, so the first
        /// selection is not logged and deactivates nothing.
        /// </summary>
        private int _lastSelectedIndex = -1;
        private void ManFieldMainTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // In the designer the handler does nothing.
                if (DesignerProperties.GetIsInDesignMode(this))
                    return;

                ManFieldViewModel manFielIdViewModel = (ManFieldViewModel)DataContext;
                int selectedIndex = (sender as TabControl).SelectedIndex;
                // Reselecting the current index returns early, so a tab is never activated and
                // deactivated by the same event.
                if (selectedIndex == _lastSelectedIndex) return;
                // The cast assumes each tab's position equals its ManFieldTabs value.
                ManFieldTabs tab = (ManFieldTabs)selectedIndex;
                string tabName = Enum.GetName(typeof(ManFieldTabs), tab);

                // The first selection after load is not logged as a user command.
                if (_lastSelectedIndex != -1)
                {
                    UILogger.LogValue(UICommand.ManField_SelectTab, tabName);
                }

                switch (tab)
                {
                    case ManFieldTabs.Setup:
                        // Setup and Motion also pass their view control to the view model.
                        manFielIdViewModel.setupView = this.ManFieldSetupView;
                        break;
                    case ManFieldTabs.Motion:
                        manFielIdViewModel.ManFieldMotionVM.ActiveControl = true;
                        manFielIdViewModel.motionView = this.ManFieldMotionView;
                        break;
                    case ManFieldTabs.RFID:
                        manFielIdViewModel.ManFieldRFIDVM.ActiveControl = true;
                        break;
                    case ManFieldTabs.HandheldRFID:
                        manFielIdViewModel.ManFieldHandheldRFIDVM.ActiveControl = true;
                        break;
                    case ManFieldTabs.Water:
                        manFielIdViewModel.ManFieldWaterVM.ActiveControl = true;
                        break;
                    case ManFieldTabs.Motors:
                        manFielIdViewModel.ManFieldMotorsVM.ActiveControl = true;
                        break;
                    case ManFieldTabs.Service:
                        manFielIdViewModel.ManFieldServiceVM.ActiveControl = true;
                        break;
                    // Scripting and Downholder need no activation.
                    case ManFieldTabs.Scripting:
                        break;
                    case ManFieldTabs.Downholder:
                        break;
                }

                // Deactivation runs after the new tab is activated; for example, switching from
                // Motion to Water sets the Water view model's ActiveControl and then calls
                // DeactivateTab on the Motion view model.
                if (_lastSelectedIndex != -1)
                {
                    switch ((ManFieldTabs)_lastSelectedIndex)
                    {
                        case ManFieldTabs.Setup:
                            manFielIdViewModel.ManFieldSetupVM.DeactivateTab();
                            break;
                        case ManFieldTabs.Motion:
                            manFielIdViewModel.ManFieldMotionVM.DeactivateTab();
                            break;
                        case ManFieldTabs.Motors:
                            manFielIdViewModel.ManFieldMotorsVM.DeactivateTab();
                            break;
                        case ManFieldTabs.RFID:
                            manFielIdViewModel.ManFieldRFIDVM.DeactivateTab();
                            break;
                        case ManFieldTabs.HandheldRFID:
                            manFielIdViewModel.ManFieldHandheldRFIDVM.DeactivateTab();
                            break;
                        case ManFieldTabs.Water:
                            manFielIdViewModel.ManFieldWaterVM.DeactivateTab();
                            break;
                        case ManFieldTabs.Service:
                            // Service is deactivated by clearing ActiveControl instead of calling
                            // DeactivateTab.
                            manFielIdViewModel.ManFieldServiceVM.ActiveControl = false;
                            break;
                        case ManFieldTabs.Scripting:
                            break;
                        case ManFieldTabs.Downholder:
                            break;
                    }
                }

                // The index is stored only after both switches succeed; if either throws, the
                // previous index is kept and the next change deactivates that older tab.
                _lastSelectedIndex = selectedIndex;
            }, _logger);
        }
    }
}
