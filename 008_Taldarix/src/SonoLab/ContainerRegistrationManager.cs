/*
 * Builds the Unity composition root for the instrument application by mapping service interfaces
 * to their implementations on a container that the caller supplies. DoCompositionRoot runs the
 * virtual Register, so a subclass that overrides Register decides what gets composed. Register
 * first adds the interception extension. It then registers the services, most of them as one
 * shared instance per container. Configuration flags choose the instrument-status and motion
 * implementations, and the RFID mappings are delegated to a separate static helper.
 * DisplayContainerRegistrations prints whatever the container holds to the console, so it is
 * useful after Register has run.
 */
using System;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Interfaces;
using Unity;
using Unity.Interception;
using Unity.Lifetime;
using Taldarix.Common.Exceptions;
using Taldarix.SonoLab.MethodManager;
using Taldarix.Common.Permissions;
using Taldarix.Common.Authentication;
using Taldarix.SonoLab.APIServer;
using Taldarix.SonoLab.HttpApi;
using Taldarix.MotionController;
using Taldarix.SonoLab.Scheduler;
using Taldarix.SonoLab.History;
using Taldarix.SonoLab.Cluster;
using Taldarix.SonoLab.Service;
using Taldarix.Scripting.Core;
using Taldarix.RFIDManager;

namespace Taldarix.SonoLab
{
    public class ContainerRegistrationManager
    {
        /// <summary>
        /// The logger is used only to report which motion controller was chosen in the None and
        /// emulator cases; the real-hardware branch logs nothing.
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// This is protected so that a subclass's Register override can add or replace mappings on
        /// the same container that the base Register fills.
        /// </summary>
        protected IUnityContainer _container;

        /// <summary>
        /// The container is stored, not created, so the caller owns it and can make registrations
        /// before or after composition.
        /// </summary>
        public ContainerRegistrationManager(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// This only calls Register, so all composition behaviour, including any override in a
        /// subclass, comes from that one method.
        /// </summary>
        public void DoCompositionRoot()
        {
            Register();
        }

        protected virtual void Register()
        {
            // The Interception extension is added before any mapping, so it is present on the
            // container for every registration that follows.
            _container.AddNewExtension<Interception>();

            // The first three mappings pass no lifetime manager. Unity therefore builds a new
            // instance on each resolve. Most of the mappings after them use
            // ContainerControlledLifetimeManager, which shares one instance per container.
            _container.RegisterType<IMethodTemplateRepository, MethodTemplateRepository>();
            _container.RegisterType<IMethodAndPlateTemplateInfoCache, MethodAndPlateTemplateInfoCache>();
            _container.RegisterType<IRequestHandler, RequestHandler>();
            _container.RegisterType<IStateLock, StateLock>(new ContainerControlledLifetimeManager());
            // This mapping alone goes through a helper named for registering only when no mapping
            // exists yet. It takes ContainerTypeLifetime.ContainerControlled rather than a
            // lifetime manager object.
            _container.RegisterTypeIfNotAlreadyRegistered<IKeyValueRepository, KeyValueRepository>(ContainerTypeLifetime.ContainerControlled);
            _container.RegisterType<IParamOperationsManager, ParamOperationsManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IHolderRepository, HolderRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ILastMethodViewedRepository, LastMethodViewedRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISonoLabExceptionHandler, SonoLabExceptionHandler>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISonoLabSettingsRepository, SonoLabSettingsRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMessageManager, MessageManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISystemStatusManager, SystemStatusManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IDiagnosticInfoManager, DiagnosticInfoManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISystemFailuresInfo, SystemFailuresInfo>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IDateTimeService, DateTimeService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ILastInstrumentTypeRunRepository, LastInstrumentTypeRunRepository>(new ContainerControlledLifetimeManager());

            // Only one branch runs, so IInstrumentStatus gets exactly one implementation, chosen
            // by the test flag.
            if (InstrumentConfiguration.Taldarix_TestDitherCompletionTimeout)
            {
                _container.RegisterType<IInstrumentStatus, MotionTestInstrumentStatus>(new ContainerControlledLifetimeManager());
            }
            else
            {
                _container.RegisterType<IInstrumentStatus, InstrumentStatus>(new ContainerControlledLifetimeManager());
            }

            _container.RegisterType<IPowerDisplayManager, PowerDisplayManager>(new ContainerControlledLifetimeManager());

            // There are three outcomes here. With Motion_System set to None, MotionControllerNull
            // is used and no IMotionCommunicator is registered here. The emulation flag is read
            // only when a motion system is configured. So None plus the emulation flag still
            // yields MotionControllerNull.
            if (InstrumentConfiguration.Motion_System == MotionSystem.None)
            {
                _logger.Info("Using MotionControllerNull");
                _container.RegisterType<IMotionController, MotionControllerNull>(new ContainerControlledLifetimeManager());
            }
            else
            {
                if (InstrumentConfiguration.Taldarix_EmulateMotionController)
                {
                    _logger.Info("Using MotionControllerEmulator and MotionCommunicatorEmulator");
                    _container.RegisterType<IMotionCommunicator, MotionCommunicatorEmulator>(new ContainerControlledLifetimeManager());
                    _container.RegisterType<IMotionController, MotionControllerEmulator>(new ContainerControlledLifetimeManager());
                }
                else
                {
                    _container.RegisterType<IMotionCommunicator, MotionCommunicator>(new ContainerControlledLifetimeManager());
                    _container.RegisterType<IMotionController, MotionController.MotionController>(new ContainerControlledLifetimeManager());
                }
            }

            // This is registered whichever motion branch ran, so it depends on whatever
            // IMotionController that branch registered.
            _container.RegisterType<IMotionControlCommands, Motion.MotionControlCommands>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IBoardSettingsValidation, BoardSettingsValidation>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IWaterMonitor, WaterMonitor>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IDegasTimeManager, WaterControl.DegasTimeManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IWaterLevelStabilizationManager, WaterControl.WaterLevelStabilizationManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IWaterControlCommands, WaterControl.WaterControlCommands>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IWaterControlHelper, WaterControlHelper>(new ContainerControlledLifetimeManager());
            // The water flow implementation is fixed to WaterFlowManager230 and is not chosen by
            // configuration.
            _container.RegisterType<IWaterFlowManager, WaterControl.WaterFlowManager230>(new ContainerControlledLifetimeManager());

            _container.RegisterType<IMethodRunner, MethodRunner>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMethodParser, MethodParser>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMethodRepository, MethodRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMethodQueries, MethodQueries>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICurrentMethodManager, CurrentMethodManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPositionsManager, MethodPositionsManager.PositionsManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMethodWillRunChecker, MethodWillRunChecker>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ILastMethodLoadedRepository, LastMethodLoadedRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRemainingRunTimeManager, RemainingRunTimeManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMethodAndPlateInfoCache, MethodAndPlateInfoCache>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IConsumableUsageRepository, ConsumableUsageRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IConsumableUsageDetector, ConsumableUsageDetector>(new ContainerControlledLifetimeManager());
            // MethodTimer is registered as a concrete type with no interface, still as one shared
            // instance per container.
            _container.RegisterType<MethodTimer>(new ContainerControlledLifetimeManager());

            _container.RegisterType<ILimsFileWriter, Taldarix.SonoLab.History.LimsFileWriter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMethodRunSummaryFileWriter, Taldarix.SonoLab.History.MethodRunSummaryFileWriter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IHistoryFileWriter, Taldarix.SonoLab.History.HistoryFileWriter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IHistoryDataRepository, Taldarix.SonoLab.History.HistoryRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IHistoryDataService, Taldarix.SonoLab.History.HistoryDataService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IBarcodesFileWriter, Taldarix.SonoLab.History.BarcodesFileWriter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRFIDScansFileWriter, Taldarix.SonoLab.History.RFIDScansFileWriter>(new ContainerControlledLifetimeManager());

            _container.RegisterType<IDegasPumpMonitor, Taldarix.SonoLab.Scheduler.DegasPumpMonitor>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IScheduleRepository, ScheduleRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPeriodicTaskRunner, PeriodicTaskRunner>(new ContainerControlledLifetimeManager());

            _container.RegisterType<IDeviceStatusManager, DeviceStatusManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRemoteApi, JsonRemoteApi>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IHttpApiServer, HttpApiServer>(new ContainerControlledLifetimeManager());

            _container.RegisterType<IClusterRepository, ClusterRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IClusterManagement, ClusterManagement>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IUserRepository, UserRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICurrentUserManager, CurrentUserManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPermissionsManager, PermissionsManager>(new ContainerControlledLifetimeManager());

            // The RFID mappings go onto the same container at this point in the order. If the
            // helper maps an interface registered earlier, Unity keeps the later mapping.
            RFIDContainerRegistrationManager.Register(_container);

            _container.RegisterType<IScriptInstrumentControl, ScriptInstrumentControl>(new ContainerControlledLifetimeManager());

            _container.RegisterType<IPMVisitRepository, PMVisitRepository>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IDosageRepository, DosageRepository>(new ContainerControlledLifetimeManager());
        }

        public void DisplayContainerRegistrations()
        {
            // The count is printed first, then one line per registration.
            Console.WriteLine("Container has {0} Registrations:", _container.Registrations.Count());

            foreach (var reg in _container.Registrations)
            {
                string fromName, toName, lifetime;

                fromName = reg.RegisteredType.Name;
                toName = reg.MappedToType.Name;
                // This variable holds the registration name, not a lifetime; unnamed registrations
                // print as [default].
                lifetime = reg.Name ?? "[default]";

                // An interface mapping prints as "IStateLock -> StateLock", while a self-mapped
                // type such as MethodTimer prints only its own name.
                if (toName != fromName)
                {
                    toName = " -> " + toName;
                }
                else
                {
                    toName = string.Empty;
                }

                // The format places a non-breaking space before the quoted name, giving lines such
                // as "+ IStateLock -> StateLock  '[default]'".
                Console.WriteLine("+ {0}{1}\u00A0 '{2}'", fromName, toName, lifetime);
            }
        }
    }
}
