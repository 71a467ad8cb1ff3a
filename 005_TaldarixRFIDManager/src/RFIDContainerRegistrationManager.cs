using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Unity;
using Unity.Lifetime;

namespace Taldarix.RFIDManager
{
    /// <summary>
    /// Registration for RFID to call for container registration
    /// </summary>
    public static class RFIDContainerRegistrationManager
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Register RFID communication library to the container so that it creates at startup.
        /// </summary>
        /// <param name="container"></param>
        public static void Register(IUnityContainer container)
        {
            if (InstrumentConfiguration.Taldarix_EmulateRFIDComm)
            {
                _logger.Info("Using RFIDCommEmulator");
                container.RegisterType<IRFIDComm, RFIDCommEmulator>(new ContainerControlledLifetimeManager());
            }
            else if (InstrumentConfiguration.IsRFIDCommSerial)
            {
                _logger.Info("Using RFIDSerialComm");
                container.RegisterType<IRFIDComm, RFIDSerialComm>(new ContainerControlledLifetimeManager());
            }
            else
            {
                _logger.Info("Using RFIDTcpComm");
                container.RegisterType<IRFIDComm, RFIDTcpComm>(new ContainerControlledLifetimeManager());
            }

            container.RegisterType<IHandheldRFIDManager, HandheldRFIDManager>(new ContainerControlledLifetimeManager());
        }
    }
}
