/*
 * Publishes a startup message through the Prism StartupMessageChanged event and optionally logs
 * it.
 */
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Events;
using Unity;

namespace Taldarix.Common
{
    public static class StartupMessageHelper
    {
        private static IEventAggregator _eventAggregator;
        public static void SetStartupMessage(string message, ILogger logger = null)
        {
            // The event aggregator is resolved from the Unity container on the first call and then
            // cached, so the container must already hold an IEventAggregator registration by then.
            if (_eventAggregator == null)
            {
                _eventAggregator = UnityContainerSingleton.Instance.Resolve<IEventAggregator>();
            }

            _eventAggregator.GetEvent<StartupMessageChanged>().Publish(message);

            logger?.Info($"Startup message: {message}");
        }
    }
}
