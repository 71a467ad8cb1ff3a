/*
 * Abort-or-rescan choices; Undetermined is -1, which keeps it apart from the three real commands
 * numbered 0 to 2.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI;
using Taldarix.SonoLab.UI.Method;
using Prism.Commands;
using Prism.Events;



namespace Taldarix.SonoLab.UI.ViewModels
{
    internal enum AbortRescanCmd
    {
        Undetermined = -1,
        Abort,
        RescanBarcodes,
        RescanTags
    }
}
