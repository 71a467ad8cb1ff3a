/*
 * Shows a chiller's connection, running status and fault flags as bindable properties, visible
 * only when the instrument is a 230 type. Unless the water control scheme is Digital, the
 * constructor subscribes to connection, fault and status events and then seeds the view by calling
 * the same handlers with the current instrument status. Status and fault values arrive as raw
 * ulong bit sets, which are cast to enum types and split into one bool per flag. A disconnect
 * clears all those bools but leaves both hex texts as last set.
 */
using System.Windows;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
namespace Taldarix.SonoLab.UI.ViewModels {
public class Chiller230StatusViewModel : ViewModelBase {
const string CONNECTED = "CONNECTED"; const string NOT_CONNECTED = "NOT CONNECTED"; private readonly IInstrumentStatus _instrumentStatus;
/// <summary>
/// Holds the connection state read at construction; the connection handler uses its parameter and
/// never writes this field.
/// </summary>
private bool _chillerConnected;
public Chiller230StatusViewModel(IInstrumentStatus instrumentStatus) {
// On a Digital scheme the constructor stops here, so no events are subscribed, _instrumentStatus
// stays null and ChillerConnectionStatus is never set.
if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.Digital) return; _instrumentStatus = instrumentStatus;
_eventAggregator.GetEvent<StatusConnectedToChillerChanged>().Subscribe(HandleChillerConnectionChanged);
_eventAggregator.GetEvent<StatusChiller230FaultsChanged>().Subscribe(HandleChillerFaultsChanged);
_eventAggregator.GetEvent<StatusChiller230StatusChanged>().Subscribe(HandleChillerStatusChanged); _chillerConnected = InstrumentConfiguration.Instrument.GetWaterControlScheme().IsChillerSupported() && _instrumentStatus.ConnectedToChiller;
// Sets the connection label and, when not connected, clears every flag before any event arrives.
HandleChillerConnectionChanged(_chillerConnected);
// Status and faults are read from the instrument only when already connected, so a disconnected
// start shows all flags false.
if (InstrumentConfiguration.Instrument.GetWaterControlScheme().IsChillerSupported() && _chillerConnected) {
HandleChillerStatusChanged(_instrumentStatus.Chiller230Status);
HandleChillerFaultsChanged(_instrumentStatus.Chiller230Faults);
}
}
/// <summary>
/// Collapsed unless the configured instrument is a 230 type, independent of the water control
/// scheme.
/// </summary>
public Visibility Chiller230StatusVisible {
get { return InstrumentConfiguration.Instrument.Is230Type() ? Visibility.Visible : Visibility.Collapsed; }
}
public bool ChillerEnabled => InstrumentConfiguration.Instrument.GetWaterControlScheme().IsChillerSupported();
public bool ChillerStatusVisible => InstrumentConfiguration.Instrument.GetWaterControlScheme().IsChillerStatusSupported();
private string _chillerConnectionStatus;
public string ChillerConnectionStatus { get { return _chillerConnectionStatus; } set { SetProperty(ref _chillerConnectionStatus, value); } }
string _chillerFaultBitsDisplay = string.Empty;
public string ChillerFaultBitsDisplay { get => _chillerFaultBitsDisplay; set { SetProperty(ref _chillerFaultBitsDisplay, value); } }
bool _chillerRtdFault = false;
public bool ChillerRTDFault { get => _chillerRtdFault; set { SetProperty(ref _chillerRtdFault, value); } }
bool _chillerTankLevelLowFault = false;
public bool ChillerTankLevelLow { get => _chillerTankLevelLowFault; set { SetProperty(ref _chillerTankLevelLowFault, value); } }
bool _chillerPumpFailFault = false;
public bool ChillerPumpFail { get => _chillerPumpFailFault; set { SetProperty(ref _chillerPumpFailFault, value); } }
bool _chillerFanFailFault = false;
public bool ChillerFanFail { get => _chillerFanFailFault; set { SetProperty(ref _chillerFanFailFault, value); } }
bool _chillerTemperatureAlarmFault = false;
public bool ChillerTemperatureAlarmFault { get => _chillerTemperatureAlarmFault; set { SetProperty(ref _chillerTemperatureAlarmFault, value); } }
bool _chillerPumpCurrentLowFault = false;
public bool ChillerPumpCurrentLowFault { get => _chillerPumpCurrentLowFault; set { SetProperty(ref _chillerPumpCurrentLowFault, value); } }
bool _chillerCoolantFlowLowFault = false;
public bool ChillerCoolantFlowLowFault { get => _chillerCoolantFlowLowFault; set { SetProperty(ref _chillerCoolantFlowLowFault, value); } }
string _chillerStatusBitsDisplay = string.Empty;
public string ChillerStatusBitsDisplay { get => _chillerStatusBitsDisplay; set { SetProperty(ref _chillerStatusBitsDisplay, value); } }
bool _chillerRunning = false;
public bool ChillerRunning { get => _chillerRunning; set { SetProperty(ref _chillerRunning, value); } }
bool _chillerRemote = false;
public bool ChillerRemote { get => _chillerRemote; set { SetProperty(ref _chillerRemote, value); } }
bool _chillerReady = false;
public bool ChillerReady { get => _chillerReady; set { SetProperty(ref _chillerReady, value); } }
bool _chillerLowTemperatureAlarm = false;
public bool ChillerLowTemperatureAlarm { get => _chillerLowTemperatureAlarm; set { SetProperty(ref _chillerLowTemperatureAlarm, value); } }
bool _chillerHighTemperatureAlarm = false;
public bool ChillerHighTemperatureAlarm { get => _chillerHighTemperatureAlarm; set { SetProperty(ref _chillerHighTemperatureAlarm, value); } }
bool _chillerHeating = false;
public bool ChillerHeating { get => _chillerHeating; set { SetProperty(ref _chillerHeating, value); } }
bool _chillerSystemWarning = false;
public bool ChillerSystemWarning { get => _chillerSystemWarning; set { SetProperty(ref _chillerSystemWarning, value); } }
bool _chillerSystemAlarm = false;
public bool ChillerSystemAlarm { get => _chillerSystemAlarm; set { SetProperty(ref _chillerSystemAlarm, value); } }
private void HandleChillerStatusChanged(ulong chillerStatus) {
UIHelpers.Invoke(() => {
// Casting to uint keeps only the low 32 bits for the hex text, so a status of 0x100000002 displays
// as "0x00000002".
ChillerStatusBitsDisplay = string.Format("0x{0:X8}", (uint)chillerStatus);
// The cast reinterprets the bit set as the status enum so each named flag can be tested with
// HasFlag.
Acoustics230ChillerStatus status = (Acoustics230ChillerStatus)chillerStatus;
ChillerRunning = status.HasFlag(Acoustics230ChillerStatus.Running);
ChillerRemote = status.HasFlag(Acoustics230ChillerStatus.RemoteControlled);
ChillerReady = status.HasFlag(Acoustics230ChillerStatus.Ready);
ChillerLowTemperatureAlarm = status.HasFlag(Acoustics230ChillerStatus.TemperatureLow);
ChillerHighTemperatureAlarm = status.HasFlag(Acoustics230ChillerStatus.TemperatureHigh);
ChillerHeating = status.HasFlag(Acoustics230ChillerStatus.Heating);
ChillerSystemWarning = status.HasFlag(Acoustics230ChillerStatus.WarningSet);
ChillerSystemAlarm = status.HasFlag(Acoustics230ChillerStatus.AlarmSet);
});
}
private void HandleChillerFaultsChanged(ulong chillerFaults) {
UIHelpers.Invoke(() => {
// Unlike the status text, the ulong is formatted directly; X8 is a minimum width, so 0x100000002
// displays as "0x100000002" and 3 as "0x00000003".
ChillerFaultBitsDisplay = string.Format("0x{0:X8}", chillerFaults);
Acoustics230ChillerError error = (Acoustics230ChillerError)chillerFaults;
ChillerRTDFault = error.HasFlag(Acoustics230ChillerError.TemperatureSensorFailure);
ChillerTankLevelLow = error.HasFlag(Acoustics230ChillerError.TankLevelLow);
ChillerPumpFail = error.HasFlag(Acoustics230ChillerError.PumpFailure);
ChillerFanFail = error.HasFlag(Acoustics230ChillerError.FanFailure);
// Tests the raw value with a mask, so the bool is true only when every bit of TempAlarm is set,
// the same rule HasFlag applies to the other faults.
ChillerTemperatureAlarmFault = (chillerFaults & (ulong)Acoustics230ChillerError.TempAlarm) == (ulong)Acoustics230ChillerError.TempAlarm;
ChillerPumpCurrentLowFault = error.HasFlag(Acoustics230ChillerError.PumpCurrentLow);
ChillerCoolantFlowLowFault = error.HasFlag(Acoustics230ChillerError.CoolantFlowLow);
});
}
/// <summary>
/// Shared by the connection event and the constructor; it updates only the label and the clearing,
/// not _chillerConnected.
/// </summary>
private void HandleChillerConnectionChanged(bool connected) {
UIHelpers.Invoke(() => {
ChillerConnectionStatus = connected ? CONNECTED : NOT_CONNECTED;
if (!connected) { ClearChillerStatusAndFaults(); }
});
}
/// <summary>
/// Clears the eight status bools and the seven fault bools; ChillerStatusBitsDisplay and
/// ChillerFaultBitsDisplay keep their last text.
/// </summary>
private void ClearChillerStatusAndFaults() {
ChillerRunning = false; ChillerRemote = false; ChillerReady = false; ChillerLowTemperatureAlarm = false; ChillerHighTemperatureAlarm = false; ChillerHeating = false; ChillerSystemWarning = false; ChillerSystemAlarm = false;
ChillerRTDFault = false; ChillerTankLevelLow = false; ChillerPumpFail = false; ChillerFanFail = false; ChillerTemperatureAlarmFault = false; ChillerPumpCurrentLowFault = false; ChillerCoolantFlowLowFault = false;
}
}
}
