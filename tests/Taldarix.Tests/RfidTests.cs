using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.RFIDManager;
using Taldarix.RFIDManager.ABx_Protocol;
using Taldarix.RFIDManager.Handheld;
using Unity;
using Xunit;

namespace Taldarix.Tests
{
    public class RfidTests
    {
        // An ABx reply: header, size, command echo, payload, terminator
        private static byte[] Reply(byte cmd, byte[] payload) =>
            new byte[] { 0x02, 0x02, 0x00, (byte)(payload.Length + 1), cmd }.Concat(payload).Append((byte)0x03).ToArray();

        // The registrations the RFID part needs, as the program's container holds them
        private static IUnityContainer Container()
        {
            var container = new UnityContainer();
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterType<IStateLock, StateLock>();
            container.RegisterType<IInstrumentStatus, InstrumentStatus>();
            container.RegisterFactory<ISystemFailuresInfo>(c => null);
            RFIDContainerRegistrationManager.Register(container);
            return container;
        }

        [Fact]
        public void AbxCommandPacketsFollowTheFramingAndRepliesParseBack()
        {
            Assert.Equal(AbxProtocolUtils.CreateCmdPacket(AbxProtocolUtils.READ_ID_PACKET_SIZE, AbxProtocolUtils.READ_ID_CMD, false, true), new AbxReadTagIDCommand().MessagePacket);
            Assert.Equal(AbxProtocolUtils.CreateCmdPacket(AbxProtocolUtils.READ_PACKET_SIZE, AbxProtocolUtils.READ_CMD, true, true), new AbxReadTagDataCommand().MessagePacket);
            Assert.Equal(AbxProtocolUtils.CreateCmdPacket(AbxProtocolUtils.READ_CONTROLLER_INFO_PACKET_SIZE, AbxProtocolUtils.READ_CONTROLLER_INFO_CMD, false, false), new AbxGetControllerInfoCommand().MessagePacket);
            Assert.Equal(AbxProtocolUtils.CreateCmdPacket(AbxProtocolUtils.RESET_CONTROLLER_SIZE, AbxProtocolUtils.RESET_CONTROLLER_CMD, false, false), new AbxResetControllerCommand().MessagePacket);
            Assert.Equal(AbxProtocolUtils.CreateCmdPacket(AbxProtocolUtils.READ_CONTROLLER_CONFIG_PACKET_SIZE, AbxProtocolUtils.READ_CONTROLLER_CONFIG_CMD, false, false, null, 4), new AbxGetControllerConfigCommand(4).MessagePacket);
            var tag = new RFIDTagData { SerialNumber = "SN000042" };
            string tagId = Convert.ToBase64String(new byte[8]);
            Assert.Equal(AbxProtocolUtils.CreateCmdPacket(AbxProtocolUtils.WRITE_PACKET_SIZE, AbxProtocolUtils.WRITE_CMD, true, true, AbxProtocolUtils.PopulateTagChecksum(tag, tagId)), new AbxWriteDataCommand(tag, tagId).MessagePacket);

            // a reply in two pieces after a stray byte
            byte[] id = { 1, 2, 3, 4, 5, 6, 7, 8 };
            byte[] reply = Reply(0x07, id);
            var readId = new AbxReadTagIDCommand();
            readId.AddReplyBytes(new byte[] { 0xFF }.Concat(reply.Take(6)).ToArray());
            Assert.Equal(AbxMessageResult.PendingReply, readId.MessageResult);
            readId.AddReplyBytes(reply.Skip(6).ToArray());
            Assert.Equal(AbxMessageResult.Success, readId.MessageResult);
            Assert.Equal(Convert.ToBase64String(id), readId.ReplyPayloadToStr());

            byte[] error = { 0x02, 0x02, 0x00, 0x02, AbxProtocolUtils.ERROR_FLAG, AbxProtocolUtils.ERR_SEARCH_FAILED, 0x03 };
            Assert.Equal(AbxMessageResult.ReplyIsAbxError, new AbxReadTagIDCommand { MessageReply = error }.MessageResult);
            Assert.True(AbxProtocolUtils.IsResponseScannerError(error));
            Assert.Contains("Tag not found", AbxProtocolUtils.AbxError(error[AbxProtocolUtils.ERROR_CODE_BYTE]));
        }

        [Fact]
        public async Task TcpReaderGivesTagIdAndDataAndTakesAWrite()
        {
            byte[] id = { 0xE0, 0x04, 0x01, 0x50, 0x12, 0x34, 0x56, 0x78 };
            string tagId = Convert.ToBase64String(id);
            var tag = new RFIDTag { SerialNumber = "SN000042", LotNumber = "LOT00007", PartNumber = "520291", BuildDate = new DateTime(2024, 4, 17), Company = "Taldarix Inc.   " };
            byte[] tagData = AbxProtocolUtils.PopulateTagChecksum(new RFIDTagData(tag), tagId);
            byte[] controllerInfo = new byte[26];
            controllerInfo[AbxProtocolUtils.CONTROLLER_PROCESSOR_SERIAL_NUMBER] = 0x42;
            byte[] writeRequest = null;

            // The TCP connect blocks a pool thread on a socket completion that, on Linux, needs a second one, within 1 s;
            // this reader and other tests' servers block pool threads, and the pool adds one only every ~0.5 s
            ThreadPool.GetMinThreads(out int workers, out int io);
            ThreadPool.SetMinThreads(Math.Max(workers, 32), io);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _ = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    listener.Stop();
                    byte[] buffer = new byte[256];
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        byte cmd = buffer[4];
                        if (cmd == AbxProtocolUtils.WRITE_CMD[0])
                            writeRequest = buffer.Take(n).ToArray();
                        byte[] payload = cmd == 0x38 ? controllerInfo : cmd == 0x07 ? id : cmd == 0x05 ? tagData : new byte[0];
                        stream.Write(Reply(cmd, payload));
                    }
                }
            });

            InstrumentConfiguration.Taldarix_EmulateRFIDComm = false;
            InstrumentConfiguration.IsRFIDCommSerial = false;
            InstrumentConfiguration.RFID_IP_Address = "127.0.0.1";
            InstrumentConfiguration.RFID_IP_Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            IRFIDComm rfid = Container().Resolve<IRFIDComm>();
            Assert.IsType<RFIDTcpComm>(rfid);
            Assert.True(await rfid.DiscoverRFIDProgrammer());

            IRFIDScanResult scan = await rfid.ScanTag();
            Assert.Equal(ScanOutcome.Success, scan.Outcome);
            Assert.Equal(tagId, scan.Tag.TagID);
            Assert.Equal(("SN000042", "LOT00007", "520291", new DateTime(2024, 4, 17)), (scan.Tag.SerialNumber, scan.Tag.LotNumber, scan.Tag.PartNumber, scan.Tag.BuildDate));
            Assert.True(scan.Tag.IsDataValid() && scan.Tag.IsPartNumberValid(520291) && !scan.Tag.IsPartNumberValid(520292));
            scan.Tag.LotNumber = "LOT00008";
            Assert.False(scan.Tag.IsDataValid());

            await rfid.ProgramTag(tag, tagId);
            Assert.Equal(AbxProtocolUtils.CreateCmdPacket(AbxProtocolUtils.WRITE_PACKET_SIZE, AbxProtocolUtils.WRITE_CMD, true, true, tagData), writeRequest);
        }

        [Fact]
        public void TcpReceiverGivesAReplyThatCameAfterAReadTimedOut()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var receiver = new TcpReceiver { ReadTimeout = 300 })
            {
                receiver.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
                using (TcpClient reader = listener.AcceptTcpClient())
                {
                    listener.Stop();
                    Assert.Throws<TimeoutException>(() => receiver.Read());

                    byte[] reply = Reply(0x07, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
                    reader.GetStream().Write(reply);
                    Assert.Equal(reply, receiver.Read());
                }
            }
        }

        [Fact]
        public async Task EmulatorReturnsAValidTagThroughIRFIDComm()
        {
            InstrumentConfiguration.Taldarix_EmulateRFIDComm = true;
            InstrumentConfiguration.RFID_EmulatedConsumablePartNumber = "520291";
            IRFIDComm rfid = Container().Resolve<IRFIDComm>();

            IRFIDScanResult scan = await rfid.ScanTag();
            Assert.Equal(ScanOutcome.Success, scan.Outcome);
            Assert.True(scan.Tag.IsProgrammed() && scan.Tag.IsDataValid() && !scan.Tag.IsPlateExpired());
            Assert.Equal("520291", scan.Tag.PartNumber);
        }

        // Exposes the frame and reply checks of the handheld's GetUid command
        private class UidCommand : GetUidDirectCommand
        {
            public byte[] Frame() => CreateCommandBytes();
            public static ParseReplyResult Check(byte[] reply) => CheckOnBytesReceived(reply);
            public HandheldSendOutcome Outcome(byte[] reply) { _rxBuffer = reply; return CalculateSendResult(true); }
        }

        private class PollStateCommand : GetAutoPollingStateDirectCommand { public byte[] Frame() => CreateCommandBytes(); }

        private class PollCommand : ToggleAutoPollingDirectCommand
        {
            public PollCommand(bool doPoll) : base(doPoll) { }
            public byte[] Frame() => CreateCommandBytes();
        }

        [Fact]
        public void ProMagFramesCarryTheirChecksumAndRepliesAreJudged()
        {
            var uid = new UidCommand();
            Assert.Equal(new byte[] { 0xAE, 0x00, 0x02, 0x03, 0x00, 0x01 }, uid.Frame());
            Assert.Equal(new byte[] { 0xAE, 0x00, 0x02, 0x00, 0x06, 0x04 }, new PollStateCommand().Frame());
            Assert.Equal(new byte[] { 0xAE, 0x00, 0x03, 0x00, 0x02, 0x00, 0x01 }, new PollCommand(true).Frame());
            Assert.Equal(new byte[] { 0xAE, 0x00, 0x03, 0x00, 0x02, 0x01, 0x00 }, new PollCommand(false).Frame());

            byte[] reply = { 0xAE, 0x00, 0x0B, 0x03, 0x00, 0x01, 1, 2, 3, 4, 5, 6, 7, 8, 0x01 };
            Assert.Equal(ParseReplyResult.ReplyPartiallyReceived, UidCommand.Check(reply.Take(5).ToArray()));
            Assert.Equal(ParseReplyResult.DiscardAllBytesRead, UidCommand.Check(new byte[] { 0x11, 0x22, 0x33 }));
            Assert.Equal(ParseReplyResult.WellFormedReply, UidCommand.Check(reply));
            Assert.Equal(HandheldSendOutcome.Success, uid.Outcome(reply));
            reply[5] = 0xE0; // no card
            Assert.Equal(HandheldSendOutcome.NoData, uid.Outcome(reply));
            Assert.Equal(HandheldSendOutcome.PartialResult, uid.Outcome(reply.Take(10).ToArray()));
        }
    }
}
