/*
 * The R230 variant of SonoLab that App creates: the UI application with the R230 configuration, the UI's
 * registrations, and the R230's instrument, acoustic controller (or its emulator), HTTP RFID reader and
 * instrument init service, registered once the container is set up.
 */
using Taldarix.AcousticManager;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.InstrumentManager;
using Taldarix.RFIDManager;
using Taldarix.SonoLab.UI;
using Unity;
using Unity.Lifetime;

namespace Taldarix.SonoLab
{
    public class R230Application : UIApplication
    {
        public R230Application()
        {
            ContainerRegistrationCompleted += container => RegisterInstrument(container, this);
        }

        public override InstrumentType InitialInstrumentType { get { return InstrumentType.R230; } }

        protected override ContainerRegistrationManager CreateContainerRegistrationManager(IUnityContainer container)
        {
            return new UIContainerRegistrationManager(container);
        }

        /// <summary>
        /// The R230's own classes; the water flow manager (WaterFlowManager230) is registered by the core's manager.
        /// One Instrument230 serves both of its interfaces.
        /// </summary>
        public static void RegisterInstrument(IUnityContainer container, IInstrumentInitService instrumentInitService)
        {
            container.RegisterType<Instrument230>(new ContainerControlledLifetimeManager());
            container.RegisterType<IInstrument, Instrument230>();
            container.RegisterType<IInstrument230, Instrument230>();

            if (InstrumentConfiguration.Taldarix_EmulateAcousticController)
            {
                _logger.Info("Using Acoustic230ControllerEmulator");
                container.RegisterType<IAcoustic230Controller, Acoustic230ControllerEmulator>(new ContainerControlledLifetimeManager());
            }
            else
            {
                container.RegisterType<IAcoustic230Controller, Acoustic230Controller>(new ContainerControlledLifetimeManager());
            }

            container.RegisterType<IRFIDHTTPComm, RFIDHTTPComm>(new ContainerControlledLifetimeManager());
            container.RegisterInstance<IInstrumentInitService>(instrumentInitService);
        }
    }
}
