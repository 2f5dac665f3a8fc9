/*
 * Hosts CommServiceWcf through Program.OpenHost on a free net.tcp port. It calls the service
 * through a ChannelFactory client built with Program.CreateBinding, so requests, results and
 * faults cross WCF as a client sees them. The constructor builds one listener, service, host and
 * client per test, and Dispose tears them down, aborting the client first. Ops are started with
 * StartOp or StartOpForMultiClientOps, which return tickets. They are then polled with IsOpDone
 * until GetOpResult returns the response or throws a fault. The test also reads the device object
 * directly to check the state that ops leave on it.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using DeviceStandIn;
using Program = Melvitia.CommService.Program;
using Melvitia.CommService;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.ExternalLibrary;
using Melvitia.Exceptions.DevComm;
using Melvitia.Exceptions.Operation;
using Melvitia.Types;
using Xunit;

namespace MelvitiaTests.Service
{
    /// <summary>
    /// The service hosted as Program hosts it, called through a WCF client over net.tcp on
    /// 127.0.0.1, with a ULogger stand-in that asks for the login user/secret.
    /// </summary>
    [Collection("DriverStandIns")]
    public sealed class CommServiceWcfTests : IDisposable
    {
        private static readonly SecureCommCredentials Credentials = new SecureCommCredentials { Username = "user", Password = "secret" };
        private readonly ULoggerDevice device = new ULoggerDevice(12345678, "user", "secret");
        private readonly StandInListener listener;
        private readonly CommServiceWcf service;
        private readonly ServiceHost host;
        private readonly ChannelFactory<ICommServiceWcf> factory;
        private readonly ICommServiceWcf client;
        private readonly DeviceIdent dev;

        public CommServiceWcfTests()
        {
            listener = new StandInListener(device, 0);
            // dev is a per-instance field pointing at this test's listener; some tests change it.
            dev = new DeviceIdent { DevType = DevType.uLogger, SerialNumber = 12345678, ConnIdent = new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = listener.Port } };
            string address = $"net.tcp://127.0.0.1:{FreePort()}/MeasDevsDataLogsCommSvc";
            // The service gets only the comm address; the detector address is null and the search
            // port is 0.
            service = new CommServiceWcf(Settings(address, null, 0));
            host = Program.OpenHost(service, typeof(ICommServiceWcf), address);
            factory = new ChannelFactory<ICommServiceWcf>(Program.CreateBinding(), address);
            client = factory.CreateChannel();
        }

        /// <summary>
        /// The settings as App.config gives them, with these addresses and search port.
        /// </summary>
        internal static ServiceSettings Settings(string commServiceAddress, string detectorServiceAddress, int searchPort) =>
            ServiceSettings.Load(new NameValueCollection
            {
                { "CommServiceAddress", commServiceAddress }, { "DetectorServiceAddress", detectorServiceAddress }, { "UsbWatchIntervalMs", "200" },
                { "EthernetSearchAddress", "127.255.255.255" }, { "EthernetSearchPort", searchPort.ToString() }, { "EthernetSearchTimeMs", "500" },
                { "BeltevoProtocol.TimeoutFrameDetect", "300" },
            });

        /// <summary>
        /// Lets the OS pick a free loopback port and releases it at once, so the returned port has
        /// no listener. The constructor binds the service to such a port, and one test uses another
        /// as an FTDI address that never answers.
        /// </summary>
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            // Abort rather than Close on the factory, so teardown does not wait on the channel.
            // The host, service and listener follow.
            factory.Abort();
            host.Close();
            service.Dispose();
            listener.Dispose();
        }

        private OpResponseData WaitForResult(uint ticket) => WaitForResult(ticket, out double _);

        /// <summary>
        /// Polls IsOpDone every 20 ms, up to 500 tries (about 10 s). It then asserts IsOpDone once
        /// more so a timeout fails the test, and progress is the value from that last call.
        /// GetOpResult then returns the response or throws the op's fault.
        /// </summary>
        private OpResponseData WaitForResult(uint ticket, out double progress)
        {
            for (int i = 0; i < 500 && !client.IsOpDone(ticket, out progress); i++)
            {
                Thread.Sleep(20);
            }

            Assert.True(client.IsOpDone(ticket, out progress));
            return client.GetOpResult(ticket);
        }

        [Theory]
        [InlineData(OpType.Ping, typeof(ULoggerPingResponseData))]
        [InlineData(OpType.ReadConfigration, typeof(ULoggerReadConfResponseData))]
        [InlineData(OpType.Login, typeof(ULoggerLoginResponseData))]
        [InlineData(OpType.DeactAlarms, null)]
        [InlineData(OpType.EnterServiceMode, null)]
        [InlineData(OpType.ControlDevice, null)]
        [InlineData(OpType.EraseWholeDataMemory, null)]
        public void StartOp_RunsTheRoutedOpToItsResult(OpType opType, Type resultType)
        {
            ULoggerRequestData request;
            switch (opType)
            {
                case OpType.ReadConfigration: request = new ULoggerReadConfRequestData(); break;
                case OpType.Login: request = new ULoggerLoginRequestData(); break;
                case OpType.DeactAlarms: request = new ULoggerDeactAlarmsRequestData { Switch = ULoggerDeactAlarmSwitchEnum.Alarm1, Pin = 1 }; break;
                case OpType.EnterServiceMode: request = new ULoggerEnterServiceModeRequestData { Mode = ULoggerEnterServiceModeEnum.Refresh }; break;
                case OpType.ControlDevice: request = new ULoggerControlDeviceRequestData { Action = ULoggerControlDeviceEnum.BeltevoSetupMode_KeepAlive_Start }; break;
                case OpType.EraseWholeDataMemory: request = new ULoggerFlashEraseRequestData { Switch = ULoggerFlashEraseRequestData.ULoggerFlashErasePartEnum.Protocol }; break;
                // Ping falls to this default case with a plain ULoggerRequestData.
                default: request = new ULoggerRequestData(); break;
            }
            // Every request carries the user/secret login the device asks for.
            request.SecureCommCredentials = Credentials;

            OpResponseData result = WaitForResult(client.StartOp(dev, opType, request, 30), out double progress);

            Assert.Equal(resultType, result?.GetType());
            // Every op, including those without response data (null result), must report progress
            // 100 when done.
            Assert.Equal(100, progress);
        }

        /// <summary>
        /// A pair with no op thread, request data of another type, none where it is needed, and a
        /// failed Verify.
        /// </summary>
        [Theory]
        [InlineData(DevType.Multilogger, OpType.Ping, "none")]
        [InlineData(DevType.uLogger, OpType.DeactAlarms, "other type")]
        [InlineData(DevType.uLogger, OpType.DeactAlarms, "null")]
        [InlineData(DevType.uLogger, OpType.DeactAlarms, "PIN over 9999")]
        public void StartOp_RefusesWrongRequestWithOperationFault(DevType devType, OpType opType, string request)
        {
            dev.DevType = devType;
            // The Multilogger and "PIN over 9999" cases both fall to the last branch and send Pin
            // 10000. The Multilogger case is refused for having no op thread, not for the PIN.
            OpRequestData requestData = request == "other type" ? new ULoggerControlDeviceRequestData()
                : request == "null" ? null
                : (OpRequestData)new ULoggerDeactAlarmsRequestData { Switch = ULoggerDeactAlarmSwitchEnum.Alarm1, Pin = 10000 };

            // Each refusal is thrown by StartOp itself as an OperationExcDetail fault, so the
            // client gets no ticket.
            Assert.Throws<FaultException<OperationExcDetail>>(() => client.StartOp(dev, opType, requestData, 30));
        }

        [Fact]
        public void GetOpResult_GivesDeviceErrorAsDevCommFaultAndUnknownTicketAsOperationFault()
        {
            // StartOp accepts the wrong password; the failure shows only when the result is
            // fetched.
            uint ticket = client.StartOp(dev, OpType.Login, new ULoggerLoginRequestData { SecureCommCredentials = new SecureCommCredentials { Username = "user", Password = "wrong" } }, 30);

            // The device's refusal reaches the client as a DevCommExcDetail fault carrying the
            // error code. ticket + 1, not issued in this test, gives an OperationExcDetail fault
            // instead.
            var fault = Assert.Throws<FaultException<DevCommExcDetail>>(() => WaitForResult(ticket));
            Assert.Equal(DevCommErrorEnum.ULogger_Login_LoginFailed, fault.Detail.ErrorCode);
            Assert.Throws<FaultException<OperationExcDetail>>(() => client.GetOpResult(ticket + 1));
        }

        /// <summary>
        /// A second client joins the running op with its own ticket and gets its result at once; the
        /// op ends (and with it the setup mode) when the last ticket is cancelled.
        /// </summary>
        [Fact]
        public void KeepEditConfFromPcMode_IsJoinedBySecondClientAndEndsWithLastCancel()
        {
            var request = new ULoggerKeepEditConfFromPcModeRequestData { NConf = device.NConf, readConfRequestData = new ULoggerReadConfRequestData(), SecureCommCredentials = Credentials };
            client.StartOpForMultiClientOps(dev, OpType.KeepEditConfFromPcMode, request, 30, out uint first, out OpResponseData _);
            Assert.IsType<ULoggerKeepEditConfFromPcModeResponseData>(WaitForResult(first));

            // Joining the running op returns true, with a new ticket and the op's response handed
            // back at once through the out parameter.
            Assert.True(client.StartOpForMultiClientOps(dev, OpType.KeepEditConfFromPcMode, request, 30, out uint second, out OpResponseData joined));
            Assert.NotEqual(first, second);
            Assert.Equal(device.NConf, ((ULoggerKeepEditConfFromPcModeResponseData)joined).NConf);

            // Cancelling the first ticket alone must not end the op: after 300 ms the device is
            // still at SetupAct 2.
            client.CancelOp(first);
            Thread.Sleep(300);
            Assert.Equal(2, device.SetupAct);
            client.CancelOp(second);
            // After the last ticket is cancelled, waits up to about 2 s for the op to take the
            // device out of setup mode.
            for (int i = 0; i < 100 && device.SetupAct != 0; i++) { Thread.Sleep(20); }
            Assert.Equal(0, device.SetupAct);
        }

        [Fact]
        public void Ticket_NotAskedAboutWithinClientTimeout_IsDroppedAndItsOpCancelled()
        {
            var request = new ULoggerKeepEditConfFromPcModeRequestData { NConf = device.NConf, readConfRequestData = new ULoggerReadConfRequestData(), SecureCommCredentials = Credentials };
            // Started with a client timeout of 1. The loop waits up to about 5 s for the op to put
            // the device in setup mode.
            uint ticket = client.StartOp(dev, OpType.KeepEditConfFromPcMode, request, 1);
            for (int i = 0; i < 500 && device.SetupAct == 0; i++) { Thread.Sleep(10); }
            Assert.Equal(2, device.SetupAct);

            // The ticket is not polled for 2 s, longer than that timeout, so the service must drop
            // it. IsOpDone then faults, and cancelling the op has ended the setup mode.
            Thread.Sleep(2000);

            Assert.Throws<FaultException<OperationExcDetail>>(() => client.IsOpDone(ticket, out double _));
            Assert.Equal(0, device.SetupAct);
        }

        /// <summary>
        /// The USB list holds the configured devices whose stand-in answers.
        /// </summary>
        [Fact]
        public void DeviceListsClockAndOpTable_Answer()
        {
            // FT0001 and the HID device point at the listener. FT0002 points at a free port nobody
            // listens on, so only FT0001 and the HID device are expected in the USB list.
            Environment.SetEnvironmentVariable(StandInAddressBook.FtdiVariable, $"FT0001=127.0.0.1:{listener.Port};FT0002=127.0.0.1:{FreePort()}");
            Environment.SetEnvironmentVariable(StandInAddressBook.UsbHidVariable, $"04D8:003F:HID0001=127.0.0.1:{listener.Port}");
            // The ping is started so the op table has an entry. Its line must begin with the
            // ticket, a tab, then the device type and serial number.
            uint ticket = client.StartOp(dev, OpType.Ping, null, 30);

            Assert.NotNull(client.GetSerialPort());
            Assert.Equal(new ConnectionIdent[] { new ConnectionIdentFtdid2xx { SerialNumber = "FT0001" }, new ConnectionIdentUsbHid { VendorIdInt = 0x04D8, ProductIdInt = 0x003F, SerialNumber = "HID0001" } },
                client.GetUSBDevices().ConvertAll(d => d.ConnIdent));
            // The service clock must be within 5 seconds of the test's clock.
            Assert.True(Math.Abs((client.Now() - DateTime.Now).TotalSeconds) < 5);
            Assert.StartsWith(ticket + "\tuLogger 12345678", client.GetOpTableDebugString());
        }
    }
}
