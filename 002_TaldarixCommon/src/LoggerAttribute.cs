/*
 * Unity policy-injection attribute: whenever the container asks it for a handler for a marked
 * member, it returns a new LoggerCallHandler.
 */
using Unity.Interception.PolicyInjection.Policies;
using Unity.Interception.PolicyInjection.Pipeline;

namespace Taldarix.Common
{
    public class LoggerAttribute : HandlerAttribute
    {
        public override ICallHandler CreateHandler(Unity.IUnityContainer container)
        {
            return new LoggerCallHandler();
        }
    }
}
