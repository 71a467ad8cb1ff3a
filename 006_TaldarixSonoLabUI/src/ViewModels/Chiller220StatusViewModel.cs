/*
 * Shows a chiller's connection state and status flags as bindable properties, visible only when
 * the instrument is a 220 type. Unless the water control scheme is Digital, the constructor
 * subscribes to connection and status events, then seeds the view by calling the same handlers
 * with the current instrument status. A status update sets a hex text and one bool per flag from
 * the bit set. A disconnect resets every one of those bools to false.
 */
using System.Windows;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
namespace Taldarix.SonoLab.UI.ViewModels {
public class Chiller220StatusViewModel : ViewModelBase {
const string CONNECTED = "CONNECTED"; const string NOT_CONNECTED = "NOT CONNECTED"; private readonly IInstrumentStatus _instrumentStatus;
/// <summary>
/// Holds the connection state read at construction; the connection handler uses its parameter and
/// never writes this field.
/// </summary>
private bool _chillerConnected;
public Chiller220StatusViewModel(IInstrumentStatus instrumentStatus) {
// On a Digital scheme the constructor stops here, so no events are subscribed, _instrumentStatus
// stays null and ChillerConnectionStatus is never set.
if (InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.Digital) return; _instrumentStatus = instrumentStatus;
_eventAggregator.GetEvent<StatusConnectedToChillerChanged>().Subscribe(HandleChillerConnectionChanged);
_eventAggregator.GetEvent<StatusChiller220StatusChanged>().Subscribe(HandleChillerStatusChanged); _chillerConnected = InstrumentConfiguration.Instrument.GetWaterControlScheme().IsChillerSupported() && _instrumentStatus.ConnectedToChiller;
// Runs the handler once so the label and cleared flags match the state before any event arrives;
// without chiller support this shows NOT CONNECTED.
HandleChillerConnectionChanged(_chillerConnected);
if (InstrumentConfiguration.Instrument.GetWaterControlScheme().IsChillerSupported() && _chillerConnected) {
HandleChillerStatusChanged(_instrumentStatus.Chiller220Status);
}
}
public Visibility Chiller220StatusVisible {
get { return InstrumentConfiguration.Instrument.Is220Type() ? Visibility.Visible : Visibility.Collapsed; }
}
public bool ChillerEnabled => InstrumentConfiguration.Instrument.GetWaterControlScheme().IsChillerSupported();
public bool ChillerStatusVisible => InstrumentConfiguration.Instrument.GetWaterControlScheme().IsChillerStatusSupported();
private string _chillerConnectionStatus;
public string ChillerConnectionStatus { get { return _chillerConnectionStatus; } set { SetProperty(ref _chillerConnectionStatus, value); } }
string _chillerFaultBitsDisplay = string.Empty;
public string ChillerFaultBitsDisplay { get => _chillerFaultBitsDisplay; set { SetProperty(ref _chillerFaultBitsDisplay, value); } }
string _chillerStatusBitsDisplay = string.Empty;
public string ChillerStatusBitsDisplay { get => _chillerStatusBitsDisplay; set { SetProperty(ref _chillerStatusBitsDisplay, value); } }
bool _tankLevelLow = false;
public bool TankLevelLow { get => _tankLevelLow; set { SetProperty(ref _tankLevelLow, value); } }
bool _fanFailure = false;
public bool FanFailure { get => _fanFailure; set { SetProperty(ref _fanFailure, value); } }
bool _pumpFail = false;
public bool PumpFail { get => _pumpFail; set { SetProperty(ref _pumpFail, value); } }
bool _rtdOpen = false;
public bool RTDOpen { get => _rtdOpen; set { SetProperty(ref _rtdOpen, value); } }
bool _rtdShort = false;
public bool RTDShort { get => _rtdShort; set { SetProperty(ref _rtdShort, value); } }
bool _notOnOrConnected = false;
public bool NotOnOrConnected { get => _notOnOrConnected; set { SetProperty(ref _notOnOrConnected, value); } }
bool _setpointMismatch = false;
public bool SetpointMismatch { get => _setpointMismatch; set { SetProperty(ref _setpointMismatch, value); } }
/// <summary>
/// Formats the flags as at least eight hex digits, for example a value of 5 gives "0x00000005",
/// then sets each bool from HasFlag.
/// </summary>
private void HandleChillerStatusChanged(Chiller220StatusFlags chillerStatus) {
UIHelpers.Invoke(() => {
ChillerStatusBitsDisplay = string.Format("0x{0:X8}", (uint)chillerStatus);
TankLevelLow = chillerStatus.HasFlag(Chiller220StatusFlags.TankLevelLow);
FanFailure = chillerStatus.HasFlag(Chiller220StatusFlags.FanFailure);
PumpFail = chillerStatus.HasFlag(Chiller220StatusFlags.PumpFail);
RTDOpen = chillerStatus.HasFlag(Chiller220StatusFlags.RTDOpen);
RTDShort = chillerStatus.HasFlag(Chiller220StatusFlags.RTDShort); NotOnOrConnected = chillerStatus.HasFlag(Chiller220StatusFlags.NotOnOrConnected);
SetpointMismatch = chillerStatus.HasFlag(Chiller220StatusFlags.SetpointMismatch);
});
}
private void HandleChillerConnectionChanged(bool connected) {
UIHelpers.Invoke(() => {
ChillerConnectionStatus = connected ? CONNECTED : NOT_CONNECTED;
if (!connected) { ClearChillerStatus(); }
});
}
/// <summary>
/// Resets only the boolean flags; ChillerStatusBitsDisplay keeps the last hex text received.
/// </summary>
private void ClearChillerStatus() {
TankLevelLow = false; FanFailure = false; PumpFail = false; RTDOpen = false; RTDShort = false; NotOnOrConnected = false; SetpointMismatch = false;
}
}
}
