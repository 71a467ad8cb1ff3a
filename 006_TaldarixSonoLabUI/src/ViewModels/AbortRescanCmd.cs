using Taldarix.Common;
using Taldarix.Common.BarCode;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.Common.PlateDefinition;
using Taldarix.Common.UI;
using Taldarix.Common.UI.ViewModels;
using Taldarix.Common.Utilities;
using Taldarix.SonoLabCore;
using Taldarix.SonoLabCore.DifferentialTagging;
using Taldarix.SonoLab.UI.Method;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;

using Taldarix.Common.Methods.Reference;

using MethodReference = Taldarix.Common.Methods.Reference.MethodReference;
using Taldarix.Common.Methods;
using Taldarix.SonoLab.UI.Enums;
using Taldarix.Common.Instrument;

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
