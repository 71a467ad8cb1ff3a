namespace Taldarix.RFIDManager.Handheld

{
  using System;
  using System.Reflection;
  using System.Threading;
  using System.Threading.Tasks;
  using Common;
  using Common.Interfaces;

  public class GetAutoPollingStateDirectCommand : ProMagDirectCommandBase
  {
    public GetAutoPollingStateDirectCommand() :
      base()
    {
      _commandName = "GetAutoPollingStateDirectCommand";
      _commandCategory = CMD_CATEGORY_GENERAL;
      _commandID = GENERAL_CMD_GET_AUTO_POLLING_STATE;
    }

    protected override byte[] CreateCommandBytes()
    {
      byte[] buffer = new byte[6];
      buffer[0] = START_OF_FRAME;
      return buffer;
    }

    public override async Task<HandheldSendOutcome> SendCommand(CancellationToken token)
    {

      // send the packet down
      try
      {
        await base.SendCommand(token);

        return _sendResult;
      }
      catch (Exception e)
      {
        _logger.Warn($"Exception sending {MethodBase.GetCurrentMethod()!.Name}", e);
        return HandheldSendOutcome.Failure;
      }
    }

    public AutoPollingState State { get; set; } = AutoPollingState.Unknown;
  }
}
