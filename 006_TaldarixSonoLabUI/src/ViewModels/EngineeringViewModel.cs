/*
 * Backs the Engineering tab and hands each of its sub-tabs (see EngineeringTabs) its view model:
 * the 230 and 220 firmware terminals, the Galil motion terminal, the state view, the
 * configuration editor, AFA control, the 230 parameter values and the logging control. A terminal
 * is offered only for the instrument type it speaks to: the 220 terminal needs a 220-type
 * instrument, the Galil terminal a motion system.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Scripting.UI;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class EngineeringViewModel : ViewModelBase
    {
        public EngineeringViewModel(IInstrument instrument, IInstrumentStatus instrumentStatus,
            FirmwareTerminal230ViewModel firmwareTerminal230VM, GalilTerminalViewModel galilTerminalVM,
            StateViewModel stateViewVM, ConfigSettingsViewModel configSettingsVM, ApplyAFAViewModel applyAFAVM,
            Parameters230ViewModel parameters230VM, LoggingControlViewModel loggingControlVM, ScriptEditorViewModel scriptEditorVM)
        {
            FirmwareTerminal230VM = firmwareTerminal230VM;
            if (instrument is IInstrument220 instrument220)
                FirmwareTerminal220VM = new FirmwareTerminal220ViewModel(instrumentStatus, instrument220);
            GalilTerminalVM = InstrumentConfiguration.Motion_System != MotionSystem.None ? galilTerminalVM : null;
            StateViewVM = stateViewVM;
            ConfigSettingsVM = configSettingsVM;
            ApplyAFAVM = applyAFAVM;
            Parameters230VM = parameters230VM;
            LoggingControlVM = loggingControlVM;
            ScriptEditorVM = scriptEditorVM;
        }

        public FirmwareTerminal230ViewModel FirmwareTerminal230VM { get; private set; }
        public FirmwareTerminal220ViewModel FirmwareTerminal220VM { get; private set; }
        public GalilTerminalViewModel GalilTerminalVM { get; private set; }
        public StateViewModel StateViewVM { get; private set; }
        public ConfigSettingsViewModel ConfigSettingsVM { get; private set; }
        public ApplyAFAViewModel ApplyAFAVM { get; private set; }
        public Parameters230ViewModel Parameters230VM { get; private set; }
        public LoggingControlViewModel LoggingControlVM { get; private set; }
        public ScriptEditorViewModel ScriptEditorVM { get; private set; }

        public bool IsTerminal230Visible => InstrumentConfiguration.Instrument.Is230Type();
        public bool IsTerminal220Visible => FirmwareTerminal220VM != null;
        public bool IsGalilTerminalVisible => GalilTerminalVM != null;
        public bool IsParamValuesVisible => InstrumentConfiguration.Instrument.Is230Type();
    }
}
