/*
 * Reports whether an activity origin came through a user interface, counting both UserUI and
 * ManFieldUI.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Interfaces
{
    public static class ActivityOriginExtensionMethods
    {
        public static bool IsFromUI(this ActivityOrigin origin)
        {
            return (origin == ActivityOrigin.UserUI || origin == ActivityOrigin.ManFieldUI);
        }
    }
}
