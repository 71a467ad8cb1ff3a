/*
 * Sorts action sources. IsUser treats both user sources as user actions. GetActivityOrigin maps
 * each source to a broader activity origin, and default and scheduled actions both count as
 * automatic.
 */
using Taldarix.Common.Interfaces;
using System;
using System.ComponentModel;

namespace Taldarix.Common.Interfaces
{
    public static class ActionSourceExtensionMethods
    {
        public static bool IsUser(this ActionSource actionSource) => actionSource == ActionSource.User || actionSource == ActionSource.UserCBMS;
        public static ActivityOrigin GetActivityOrigin(this ActionSource actionSource) {

            switch (actionSource) {
                case ActionSource.Default:
                case ActionSource.Schedule:
                    return ActivityOrigin.Automatic;
                case ActionSource.User:
                case ActionSource.UserCBMS:
                    return ActivityOrigin.UserUI;
                case ActionSource.API:
                    return ActivityOrigin.API;
                default:
                    // InvalidEnumArgumentException derives from ArgumentException, so callers
                    // catching ArgumentException also catch an unmapped source.
                    throw new InvalidEnumArgumentException(String.Format("Unexpected ActionSource: {0}", actionSource));

            }
            
        }
    }
}
