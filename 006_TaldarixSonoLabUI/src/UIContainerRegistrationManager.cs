/*
 * Wires the SonoLab UI's main window, unlock dialog view and view models into a Unity container so
 * they can be resolved with their dependencies injected. It extends the shared registration
 * manager: the base class's registrations run first, then this override adds the UI types. Nearly
 * every type gets a container-controlled lifetime, so each resolve from this container returns one
 * shared instance. One view model keeps the default lifetime and gets a new instance on every
 * resolve.
 */
using Unity;
using Unity.Lifetime;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.UI.Views;
using Taldarix.Common.UI;

using Taldarix.SonoLab.UI.ViewModels;
using Taldarix.Common;
using Taldarix.SonoLab.UI.History;
using Taldarix.Scripting.UI;

namespace Taldarix.SonoLab.UI
{
    /// <summary>
    /// Registration step for the UI layer; the container given to the constructor goes to the base
    /// class and is used here through the inherited _container field.
    /// </summary>
    public class UIContainerRegistrationManager : ContainerRegistrationManager
    {
        public UIContainerRegistrationManager(IUnityContainer container) : base(container)
        {
        }

        /// <summary>
        /// Adds the UI mappings on top of the base set.
        /// </summary>
        protected override void Register()
        {
            // Runs the base registrations first; in Unity a later RegisterType for the same type
            // and name replaces the earlier mapping, so any overlap is settled in favour of the
            // registrations below.
            base.Register();
            // ContainerControlledLifetimeManager makes the container keep one instance, built on
            // the first resolve and returned on every later one, so the main window is a single
            // shared object.
            _container.RegisterType<MainWindow, MainWindow>(new ContainerControlledLifetimeManager());
            // Requests for IUnlockScreen receive the concrete dialog view, and because it is a
            // singleton the same view instance comes back on each resolve.
            _container.RegisterType<IUnlockScreen, UnlockScreenDialogView>(new ContainerControlledLifetimeManager());

            // The main window's view model is shared as well, so every consumer that injects it
            // works against the same state.
            _container.RegisterType<MainWindowViewModel, MainWindowViewModel>(new ContainerControlledLifetimeManager());

            _container.RegisterType<FirmwareTerminal220ViewModel, FirmwareTerminal220ViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<FirmwareTerminal230ViewModel, FirmwareTerminal230ViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<GalilTerminalViewModel, GalilTerminalViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<LoggingControlViewModel, LoggingControlViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ConfigSettingsViewModel, ConfigSettingsViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<AboutViewModel, AboutViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ScheduleViewModel, ScheduleViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<UnlockScreenDialogViewModel, UnlockScreenDialogViewModel>(new ContainerControlledLifetimeManager());
            // Interface-keyed registrations: consumers ask for the interface and get the one
            // shared concrete instance behind it.
            _container.RegisterType<IArchiveReminderViewModel, ArchiveReminderViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IHandheldRFIDViewModel, HandheldRFIDViewModel>(new ContainerControlledLifetimeManager());

            _container.RegisterType<MethodViewModel, MethodViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<MotionControlViewModel, MotionControlViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<WaterControlViewModel, WaterControlViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<SystemStatusViewModel, SystemStatusViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<MethodOptionsViewModel, MethodOptionsViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<AdminViewModel, AdminViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<AdminGeneralViewModel, AdminGeneralViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<AdminUsersViewModel, AdminUsersViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<EditUserViewModel, EditUserViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ManFieldViewModel, ManFieldViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ManFieldSetupViewModel, ManFieldSetupViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ManFieldMotionViewModel, ManFieldMotionViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ManFieldWaterViewModel, ManFieldWaterViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ManFieldRFIDViewModel, ManFieldRFIDViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ManFieldMotorsViewModel, ManFieldMotorsViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ManFieldInstrumentHistoryViewModel, ManFieldInstrumentHistoryViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<JogControlViewModel, JogControlViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<LimitsViewModel, LimitsViewModel>(new ContainerControlledLifetimeManager());
            // No lifetime manager is passed, so Unity's default transient lifetime applies: each
            // resolve builds a new CenterPositionSettingViewModel, unlike the neighbouring
            // registrations.
            _container.RegisterType<CenterPositionSettingViewModel, CenterPositionSettingViewModel>();
            _container.RegisterType<HistoryViewModel, HistoryViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<HistoryListViewModel, HistoryListViewModel>(new ContainerControlledLifetimeManager()); 
            _container.RegisterType<HistoryDetailViewModel, HistoryDetailViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<PlateViewModel, PlateViewModel>(new ContainerControlledLifetimeManager());
            // The script editor view model is also a singleton, so its state persists across
            // resolves from this container.
            _container.RegisterType<ScriptEditorViewModel, ScriptEditorViewModel>(new ContainerControlledLifetimeManager());

        }
    }
}
