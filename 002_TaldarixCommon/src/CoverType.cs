/*
 * Kinds of instrument cover; Unknown is 0 and the default. The Description text can differ from
 * the name, for example LockableDoor is "Door".
 */
using System.ComponentModel;

namespace Taldarix.Common
{
    public enum CoverType
    {
        [Description("Unknown")]
        Unknown,
        [Description("None")]
        None,
        [Description("Door")]
        LockableDoor,
        [Description("Safety Cover")]
        ManualCover,
        [Description("Remote Openable Cover")]
        RemoteOpenableCover,
    }
}
