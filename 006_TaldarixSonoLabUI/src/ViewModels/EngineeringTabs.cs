using System.Windows;
using System.Windows.Threading;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI.ViewModels;
using Prism.Commands;
using Prism.Events;
using Taldarix.Common.Hardware;
using Taldarix.Common.Hardware.USB;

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
