using System;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads;
using Melvitia.CommService.Logic.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.DevComm;
using Melvitia.Types;
using MelvitiaTests.Common;
using Xunit;

namespace MelvitiaTests.Logic
{
    public class ULoggerOpThreadTests
    {
        /// <summary>
        /// A ULogger peer: start comm (1) gives the ping frame of serial number 12345678, the memory
        /// read at 82 00 80 00 a page whose byte 3 is 0 (no login asked for).
        /// </summary>
        private static byte[] Device(Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.BeltevoProtocolWithPNPacket request) =>
            request.CommandCode == 1 ? Frames.Ping() : new byte[256 * request.Data[0]];

        [Theory]
        [InlineData(12345678, null)]
        [InlineData(1, DevCommErrorEnum.WrongU0056MBMasterLogger)]
        public void Ping_AnswersDeviceFieldsOrRefusesOtherSerialNumber(int serialNumber, DevCommErrorEnum? expected)
        {
            using (var peer = new TcpPeer(Beltevo.Answer(6, Device)))
            using (var table = new CmdsTable(MelvitiaTests.Links.Timeouts, BeltevoProtocolTests.Config()))
            {
                var device = new DeviceIdent { DevType = DevType.uLogger, SerialNumber = serialNumber, ConnIdent = new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = peer.Port } };
                var op = new ULoggerLoginOpThread(1, table, device);
                var ping = new ULoggerPingOpThread(2, table, device);
                ping.Start(null);
                Assert.True(ping.Join(5000));

                if (expected == null)
                {
                    Assert.False(ping.IsFailed);
                    Assert.Equal(12345678, ((ULoggerPingResponseData)ping.Result).SerialNumber);
                }
                else
                {
                    op.Start(new ULoggerLoginRequestData());
                    Assert.True(op.Join(5000));
                    Assert.Equal(expected, ((DevCommException)op.Error).ErrorCode);
                }
            }
        }
    }
}
