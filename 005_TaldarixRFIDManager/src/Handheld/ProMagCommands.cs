/*
 * Concrete ProMag handheld reader commands, one class per request, each built on
 * ProMagCommandBase. A constructor writes the shared static command name, category and ID, so the
 * most recently constructed command decides which reply HandleCommandResponse accepts; construct a
 * command right before sending it and do not run two at once. SendCommand resets the shared reply
 * state, issues one SDK call, blocks for up to MAX_WAIT_FOR_RESPONSE (3000 ms) for a matching
 * reply, and grades that reply with CalculateSendResult. On Success, some commands decode the
 * payload starting at byte 6 into a property, and any exception becomes CommandFailed.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Lib_MP_Communication;
using System.Reflection;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager.Handheld
{
    /// <summary>
    /// SelectProtocolCommand - Select Communication Protocol, byte 1 (value = 2) => ISO15693 protocol, byte 2 (value = 0) => protocol parameter(fixed value 0)
    /// 00-00-04-00-00-02-00-06-OK-
    /// 00-00-04-00-00-02-02-08-lc-=
    /// </summary>
    public class SelectProtocolCommand : ProMagCommandBase
    {
        public SelectProtocolCommand()
        {
            // These three static assignments replace whatever the previous command set, so
            // HandleCommandResponse now signals only for replies whose category byte is 0 and
            // command byte is 0.
            _commandName = "SelectProtocolCommand";
            _commandCategory = 0;
            _commandID = 0;
            // The base constructor runs first and sets this flag true. Setting it false here
            // silences mismatch warnings, such as for replies to an earlier port test, until
            // another command's constructor sets it back to true.
            LogIfReplyToDifferentCommand = false;
        }

        public override async Task<SendResult> SendCommand()
        {
            _logger.Debug("=== Selecting ISO-15693 protocol");

            try
            {
                // Clears the shared event, buffer and result before the request goes out; clearing
                // them after the SDK call could wipe out a reply that arrives quickly.
                await base.SendCommand();
                _sdk.General_SelectProtocol(cls_MP_SDK.CommunicationProtocol.ISO15693);
                // Yields false when no reply with the expected category and ID arrives within 3000
                // ms, and CalculateSendResult maps that to Timeout.
                var responseReceived = await WaitForResponse();
                return CalculateSendResult(responseReceived);
            }
            catch (Exception ex)
            {
                // If SDK was never assigned, _sdk is null and the call above throws a
                // NullReferenceException that ends here as CommandFailed.
                _logger.Warn("Exception sending " + MethodBase.GetCurrentMethod().Name, ex);
                return SendResult.CommandFailed;
            }
        }
    }

    /// <summary>
    /// GetFirmwareVersionCommand -  Return RFID handheld device firmware version string
    /// Response: 00-00-03-00-01-02-30-45-8D-
    /// 0 .. 2 = packet info, 3 = "FactoryID", 4 = "GetFirmwareVersion", 5 = SUCCESS/FAILURE?, 6 = payload start, end-1 = LRC error checking, end = packet trailer
    /// </summary>
    public class GetFirmwareVersionCommand : ProMagCommandBase
    {
        /// <summary>
        /// Keeps this default text until a Success reply has been decoded.
        /// </summary>
        private string _version = "Unknown version";

        public GetFirmwareVersionCommand()
        {
            _commandName = "GetFirmwareVersionCommand";
            _commandCategory = 0;
            _commandID = 1;
        }

        public override async Task<SendResult> SendCommand()
        {
            _logger.Debug("=== Retrieving handheld device firmware version");

            try
            {
                await base.SendCommand();
                _sdk.General_GetFirmwareVersion();
                var responseReceived = await WaitForResponse();
                // Success requires the frame length to equal the length field plus 4 and the
                // response byte at index 5 to equal RESPONSE_SUCCESS.
                var result = CalculateSendResult(responseReceived);

                if (result == SendResult.Success)
                {
                    // PayloadLength is the length field minus 3. For example, length bytes 00 07
                    // give ResponseLength 7, so a 4-byte payload is decoded from bytes 6 to 9 and
                    // CalculateSendResult expects an 11-byte frame.
                    Version = Encoding.UTF8.GetString(_rxBuffer, 6, PayloadLength);
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception sending " + MethodBase.GetCurrentMethod().Name, ex);
                return SendResult.CommandFailed;
            }
        }

        public string Version
        {
            get => _version;
            // The private setter logs every new version at Info level.
            private set
            {
                _version = value;
                _logger.Info("Handheld device firmware version = " + _version);
            }
        }
    }

    /// <summary>
    /// GetMachineIdCommand - Returns RFID handheld device machine ID string (define one to 4-byte hex number)
    /// 00-00-09-00-09-02-01-02-03-04-8A-=-63-
    /// 0 .. 2 = packet info, 3 = "FactoryID", 4 = "GetMachineID", 5 = SUCCESS/FAILURE?, 6-9 = ID Bytes, end-1 = LRC error checking, end = packet trailer
    /// </summary>
    public class GetMachineIdCommand : ProMagCommandBase
    {
        /// <summary>
        /// Keeps "ID Unknown" until a Success reply arrives.
        /// </summary>
        public string ID { get; private set; } = "ID Unknown";

        public GetMachineIdCommand()
        {
            _commandName = "GetMachineID";
            _commandCategory = 0;
            _commandID = 9;
        }

        public override async Task<SendResult> SendCommand()
        {
            _logger.Debug("=== Retrieving RFID handheld device machine ID");
            try
            {
                await base.SendCommand();
                _sdk.General_GetMachineID();
                var responseReceived = await WaitForResponse();
                var result = CalculateSendResult(responseReceived);

                if (result == SendResult.Success)
                {
                    // Writes each payload byte as two uppercase hex digits after a 0x prefix, so
                    // payload bytes 12 AB give "0x12AB" and an empty payload gives just "0x".
                    var sb = new StringBuilder("0x");
                    for (int i = 0; i < PayloadLength; i++)
                    {
                        sb.AppendFormat("{0:X2}", _rxBuffer[6 + i]);
                    }

                    ID = sb.ToString();
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception sending " + MethodBase.GetCurrentMethod().Name, ex);
                return SendResult.CommandFailed;
            }
        }
    }

    /// <summary>
    /// ToggleAutoPollingCommand - Enable/Disable auto polling mode
    /// 00-00-03-00-02-00-
    /// 0 .. 2 = packet info, 3 = "FactoryID", 4 = "ToggleAutoPolling", 5 = 0 (poll), 6 = poll category
    /// </summary>
    public class ToggleAutoPollingCommand : ProMagCommandBase
    {
        private bool _autoPoll = false;
        private const int POLLING_TYPE_ALL = 0x00;
        private const int POLLING_TYPE_TYPEA = 0x01;
        private const int POLLING_TYPE_TYPEB = 0x02;
        private const int POLLING_TYPE_TYPEV = 0x03;

        /// <summary>
        /// doPoll true sends StartAutoPolling; the default false sends StopAutoPolling.
        /// </summary>
        public ToggleAutoPollingCommand(bool doPoll = false)
        {
            _autoPoll = doPoll;
            _commandName = "ToggleAutoPollingCommand";
            _commandCategory = 0;
            _commandID = 2;
        }

        public override async Task<SendResult> SendCommand()
        {
            string poll = _autoPoll ? "ON" : "OFF";
            _logger.Debug("=== Toggling handheld RFID auto-polling " + poll);

            cls_MP_SDK.AutoPolling toggleSetting = _autoPoll ? cls_MP_SDK.AutoPolling.StartAutoPolling : cls_MP_SDK.AutoPolling.StopAutoPolling;

            try
            {
                await base.SendCommand();
                // The literal 0 passed here has the same value as POLLING_TYPE_ALL.
                _sdk.General_AutoPolling(toggleSetting, 0);
                var responseReceived = await WaitForResponse();
                return CalculateSendResult(responseReceived);
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception sending " + MethodBase.GetCurrentMethod().Name, ex);
                return SendResult.CommandFailed;
            }
        }
    }

    /// <summary>
    /// GetAutoPollingState - To obtain auto polling state
    /// Response: 00 00 04 - 01 06 02 00 89 0E A7 AC 
    /// Notes:    id  cat  command response?    payload    lc 
    /// </summary>
    public class GetAutoPollingState : ProMagCommandBase
    {
        /// <summary>
        /// Stays Unknown until a Success reply arrives. The setter is public, so callers can reset
        /// the state between reads.
        /// </summary>
        public AutoPollingState State { get; set; } = AutoPollingState.Unknown;

        public GetAutoPollingState()
        {
            _commandName = "GetAutoPollingState";
            _commandCategory = 0;
            _commandID = 6;
        }

        public override async Task<SendResult> SendCommand()
        {
            try
            {
                await base.SendCommand();
                // The reply is matched by category 0 and ID 6, which the constructor set.
                _sdk.General_PollingState(cls_MP_SDK.AutoPolling.StopAutoPolling, 0);
                var responseReceived = await WaitForResponse();
                var result = CalculateSendResult(responseReceived);

                if (result == SendResult.Success)
                {
                    // Casts the first payload byte straight to AutoPollingState. A byte with no
                    // matching enum member still casts without error and is stored as that raw
                    // number.
                    State = (AutoPollingState)_rxBuffer[START_OF_PAYLOAD];
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception sending " + MethodBase.GetCurrentMethod().Name, ex);
                return SendResult.CommandFailed;
            }
        }
    }

    /// <summary>
    /// SetBuzzerControlCommand - Set Buzzer control, 0x00=> existing behavior, 0x01=>Buzzer sounds when card detected
    /// 00-00-03-00-04-FF---00-  
    /// 0 .. 2 = packet info, 3 = "FactoryID", 4 = "BanzerControl", 5 = Buzzer sounds(0=>off, 1=>On), 6 = crc check
    /// </summary>
    public class SetBuzzerControlCommand : ProMagCommandBase
    {
        private int _numBeeps = 1;

        public SetBuzzerControlCommand(int numBeeps = 1)
        {
            _numBeeps = numBeeps;
            _commandName = "SetBuzzerControlCommand";
            _commandCategory = 0;
            // Uses general ID 20, the set-beep-times command, so replies are matched against 20
            // rather than 4, the buzzer-control ID used by SetBuzzerControlCommand2.
            _commandID = 20;
        }
        public override async Task<SendResult> SendCommand()
        {
            _logger.Debug("=== Setting handheld RFID buzzer control");
            try
            {
                await base.SendCommand();
                // _numBeeps is passed through without a range check; it defaults to 1.
                _sdk.General_Buzzer_Control(_numBeeps);
                var responseReceived = await WaitForResponse();
                return CalculateSendResult(responseReceived);
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception sending " + MethodBase.GetCurrentMethod().Name, ex);
                return SendResult.CommandFailed;
            }
        }
    }

    /// <summary>
    /// Variant that calls the parameterless General_Buzzer_Control and expects the reply under
    /// general command ID 4.
    /// </summary>
    public class SetBuzzerControlCommand2 : ProMagCommandBase
    {
        public SetBuzzerControlCommand2()
        {
            _commandName = "SetBuzzerControlCommand2";
            _commandCategory = 0;
            _commandID = 4;
        }

        public override async Task<SendResult> SendCommand()
        {
            _logger.Debug("=== Setting handheld RFID buzzer control");
            try
            {
                await base.SendCommand();
                _sdk.General_Buzzer_Control();
                var responseReceived = await WaitForResponse();
                return CalculateSendResult(responseReceived);
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception sending " + MethodBase.GetCurrentMethod().Name, ex);
                return SendResult.CommandFailed;
            }
        }
    }

    /// <summary>
    /// TogglePowerUpSoundCommand - To turn off power up sound
    /// </summary>
    public class TogglePowerUpSoundCommand : ProMagCommandBase
    {
        private bool _beep = true;

        /// <summary>
        /// doBeep defaults to true, which maps to InitializeBeep.DoBeep; pass false to send
        /// DoNotBeep.
        /// </summary>
        public TogglePowerUpSoundCommand(bool doBeep = true)
        {
            _beep = doBeep;
            _commandName = "TogglePowerUpSoundCommand";
            _commandCategory = 0;
            _commandID = 7;
        }

        public override async Task<SendResult> SendCommand()
        {
            _logger.Debug("=== Toggling power-up sound on handheld RFID");

            try
            {
                await base.SendCommand();
                var doBeep = _beep ? cls_MP_SDK.InitializeBeep.DoBeep : cls_MP_SDK.InitializeBeep.DoNotBeep;
                _sdk.General_InitializeBeep(doBeep);
                var responseReceived = await WaitForResponse();
                return CalculateSendResult(responseReceived);
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception sending " + MethodBase.GetCurrentMethod().Name, ex);
                return SendResult.CommandFailed;
            }
        }
    }

    /// <summary>
    /// GetUIDCommand - Read each tag's UID
    /// 0 .. 2 = packet info, 3 = ISO15693 command category, 4 = ISO15693 command 0x00, 5 = Success / Error, 6-13 = UID, 14 = trailing Lbh packet info?
    /// </summary>
    public class GetUIDCommand : ProMagCommandBase
    {
        private string _uid = "UID not read";

        public GetUIDCommand()
        {
            _commandName = "GetUIDCommand";
            _commandCategory = CMD_CATEGORY_ISO15693;
            _commandID = 0;
            // LogAtInfoLevel is static, so this drops Log output to Debug for every later command,
            // not only for UID reads.
            LogAtInfoLevel = false;
        }

        public override async Task<SendResult> SendCommand()
        {
            Log("=== Reading UID on handheld RFID");

            try
            {
                await base.SendCommand();
                _sdk.ISO15693_GetUID();

                var responseReceived = await WaitForResponse();

                // A timeout is handled here rather than in CalculateSendResult, so the shared
                // _sendResult stays NotSent and "Handheld timeout" is logged at Info.
                if (responseReceived)
                {
                    var result = CalculateSendResult(responseReceived);

                    if (result == SendResult.Success)
                    {
                        var sb = new StringBuilder("0x");
                        for (int i = 0; i < PayloadLength; i++)
                        {
                            // Same hex rendering as GetMachineIdCommand, so an 8-byte payload
                            // becomes "0x" followed by 16 hex digits.
                            sb.AppendFormat("{0:X2}", _rxBuffer[START_OF_PAYLOAD + i]);
                        }

                        UID = sb.ToString();
                    }

                    return result;
                }
                else
                {
                    _logger.Info("Handheld timeout");
                    return SendResult.Timeout;
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception sending " + MethodBase.GetCurrentMethod().Name, ex);
                return SendResult.CommandFailed;
            }
        }

        public string UID
        {
            get => _uid;
            private set
            {
                _uid = value;
                _logger.Debug("Handheld device UID = " + _uid);
            }
        }
    }

    /// <summary>
    /// ReadMultipleBlocksCommand Read tag data structure - UID, serial no, manufacture info, batch size, tag id
    /// </summary>
    public class ReadMultipleBlocksCommand : ProMagCommandBase
    {
        private const int NUM_BLOCKS_IN_TALDARIX_TAG = 20;
        private RFIDTagData _tagData;
        private uint _numBlocksToRead = 0;

        /// <summary>
        /// Defaults to 20 blocks; any other count can be passed in.
        /// </summary>
        public ReadMultipleBlocksCommand(uint numBlocksToRead = NUM_BLOCKS_IN_TALDARIX_TAG)
        {
            _numBlocksToRead = numBlocksToRead;
            _commandName = "ReadMultipleBlocksCommand";
            _commandCategory = CMD_CATEGORY_ISO15693;
            _commandID = ISO15693_CMD_READ_MULTIPLE_BLOCKS;
            LogAtInfoLevel = false;
        }

        public override async Task<SendResult> SendCommand()
        {
            _logger.Debug("=== Reading tag data on handheld RFID");

            try
            {
                await base.SendCommand();

                // Always starts at block 0 and reads _numBlocksToRead blocks.
                _sdk.ISO15693_ReadMultiple(Convert.ToUInt32(0), _numBlocksToRead);
                var responseReceived = await WaitForResponse();
                var result = CalculateSendResult(responseReceived);

                if (result == SendResult.Success)
                {
                    // Copies only the payload, from byte 6 onward, so the array handed to
                    // ByteArrayToStructure is exactly PayloadLength bytes long.
                    var tagDataBytes = new byte[PayloadLength];

                    for (int i = 0; i < PayloadLength; i++)
                    {
                        tagDataBytes[i] = _rxBuffer[START_OF_PAYLOAD + i];
                    }

                    RFIDTagData tag = (RFIDTagData)PACKET_FUNCTIONS.ByteArrayToStructure(tagDataBytes, typeof(RFIDTagData));
                    TagData = tag;
                }
                else
                {
                    // A timeout, corrupt frame or failure flag all leave TagData at its previous
                    // value.
                    _logger.Info("Read tag data on handheld RFID failed");
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception sending " + MethodBase.GetCurrentMethod().Name, ex);
                return SendResult.CommandFailed;
            }
        }

        /// <summary>
        /// The setter is public, so callers can clear or replace the decoded tag.
        /// </summary>
        public RFIDTagData TagData
        {
            get => _tagData;
            set
            {
                _tagData = value;
            }
        }
    }
}
