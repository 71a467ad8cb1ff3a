/*
 * Names nine engineering tab positions, numbered 0 to 8 in declaration order, so reordering
 * members changes each tab's numeric value.
 */
using System.Windows;
using System.Windows.Threading;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public enum EngineeringTabs
    {
        Scripting,
        AFA,
        Terminal230,
        Terminal220,
        Galil,
        State,
        ConfigEditor,
        ParamValues,
        LoggingControl
    }
}
