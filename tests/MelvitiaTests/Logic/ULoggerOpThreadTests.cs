/*
 * Runs each uLogger op thread directly, without the service, through a shared CmdsTable that picks
 * the link from the ConnectionIdent. The device is a ULoggerDevice served by StandInListener on
 * 127.0.0.1. Each test builds the device with StandIn and runs the op with Run, which starts it
 * and waits up to ten seconds. It then checks the op's Result or Error and the state the device
 * object holds afterwards. A few tests use a TcpPeer instead, to drop the link or to stay silent.
 */
using System;
using System.Linq;
using DeviceStandIn;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads;
using Melvitia.CommService.Logic.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.ExternalLibrary;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;
using Melvitia.Types;
using Xunit;

namespace MelvitiaTests.Logic
{
    /// <summary>
    /// Each op thread run as the op table runs it (Start, then Join) on a CmdsTable, against the
    /// ULogger stand-in on 127.0.0.1.
    /// </summary>
    [Collection("DriverStandIns")]
    public sealed class ULoggerOpThreadTests : IDisposable
    {
        private const int SerialNumber = 12345678;
        private ULoggerDevice device;
        private StandInListener listener;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own table and links.
        /// </summary>
        private readonly CmdsTable table = new CmdsTable(Links.Timeouts, BeltevoProtocolTests.Config());

        /// <summary>
        /// Sets the device and listener fields that tests inspect later. The listener takes a free
        /// port (0), and the returned ident points at it over TCP unless another ConnectionIdent is
        /// passed in.
        /// </summary>
        private DeviceIdent StandIn(string username = null, string password = null, ConnectionIdent connIdent = null)
        {
            device = new ULoggerDevice(SerialNumber, username, password);
            listener = new StandInListener(device, 0);
            return new DeviceIdent { DevType = DevType.uLogger, SerialNumber = SerialNumber, ConnIdent = connIdent ?? new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = listener.Port } };
        }

        /// <summary>
        /// Fails the test if the op does not finish within 10 seconds. Returns the op so callers
        /// can read Result, Error or ProgressRatio.
        /// </summary>
        private static T Run<T>(T op, OpRequestData requestData) where T : ULoggerOpThread
        {
            op.Start(requestData);
            Assert.True(op.Join(10000));
            Assert.True(op.IsDone);
            return op;
        }

        /// <summary>
        /// Gives null for a successful op. For a failed one the cast expects Error to be a
        /// DevCommException, so any other error type makes the test throw.
        /// </summary>
        private static DevCommErrorEnum? ErrorOf(ULoggerOpThread op) => op.IsFailed ? ((DevCommException)op.Error).ErrorCode : (DevCommErrorEnum?)null;

        /// <summary>
        /// Disposes the table before the listener. listener stays null in tests that use a TcpPeer
        /// and never call StandIn.
        /// </summary>
        public void Dispose()
        {
            table.Dispose();
            listener?.Dispose();
        }

        [Fact]
        public void Ping_AnswersSerialNumberAndStateOfDevice()
        {
            var ping = Run(new ULoggerPingOpThread(1, table, StandIn()), null);

            var result = (ULoggerPingResponseData)ping.Result;
            Assert.Equal(SerialNumber, result.SerialNumber);
            Assert.Equal(device.NConf, result.NConf);
            Assert.Equal(SetupActEnum.None, result.WhatSetupActSays);
            Assert.False(result.SecureCommRequested);
        }

        /// <summary>
        /// The CmdsTable makes the link from the ConnectionIdent type; FTDI and USB HID reach the
        /// stand-in through the driver stand-ins and their environment variables.
        /// </summary>
        [Theory]
        [InlineData("udp")]
        [InlineData("ftdi")]
        [InlineData("usbhid")]
        public void Ping_RunsOverEachLink(string link)
        {
            DeviceIdent dev = StandIn();
            switch (link)
            {
                case "udp":
                    dev.ConnIdent = new ConnectionIdentUDP { Address = "127.0.0.1", Port = listener.Port };
                    break;
                case "ftdi":
                    // Pairs the FTDI serial number FT0001 with the listener's address, in the
                    // variable named by StandInAddressBook.FtdiVariable.
                    Environment.SetEnvironmentVariable(StandInAddressBook.FtdiVariable, "FT0001=127.0.0.1:" + listener.Port);
                    dev.ConnIdent = new ConnectionIdentFtdid2xx { SerialNumber = "FT0001", Baudrate = 115200 };
                    break;
                default:
                    // Here the key is vendor id, product id and serial number (04D8:003F:HID0001),
                    // matching the ConnectionIdentUsbHid below.
                    Environment.SetEnvironmentVariable(StandInAddressBook.UsbHidVariable, "04D8:003F:HID0001=127.0.0.1:" + listener.Port);
                    dev.ConnIdent = new ConnectionIdentUsbHid { VendorIdInt = 0x04D8, ProductIdInt = 0x003F, SerialNumber = "HID0001" };
                    break;
            }

            var ping = Run(new ULoggerPingOpThread(1, table, dev), null);

            Assert.Equal(SerialNumber, ((ULoggerPingResponseData)ping.Result).SerialNumber);
        }

        /// <summary>
        /// The stand-in asks for a login as user/secret; the serial number of the device ident is
        /// checked after the login.
        /// </summary>
        [Theory]
        [InlineData("secret", SerialNumber, null)]
        [InlineData("wrong", SerialNumber, DevCommErrorEnum.ULogger_Login_LoginFailed)]
        [InlineData(null, SerialNumber, DevCommErrorEnum.ULogger_Login_RequiredProtocol)]
        [InlineData("secret", 1, DevCommErrorEnum.WrongU0056MBMasterLogger)]
        public void Login_GivesUserOrItsFailure(string password, int serialNumber, DevCommErrorEnum? expected)
        {
            DeviceIdent dev = StandIn("user", "secret");
            // Only the ident's serial number changes; the device stays at 12345678. So the case
            // with serial number 1 logs in and then fails the serial number check.
            dev.SerialNumber = serialNumber;
            var request = new ULoggerLoginRequestData();
            // A null password sends no credentials at all. The device requires a login, so that
            // case ends in the RequiredProtocol error.
            if (password != null)
            {
                request.SecureCommCredentials = new SecureCommCredentials { Username = "user", Password = password, PasswordType = SecureCommCredentials.PasswordTypeEnum.CleartextPassword };
            }

            var login = Run(new ULoggerLoginOpThread(1, table, dev), request);

            Assert.Equal(expected, ErrorOf(login));
            if (expected == null)
            {
                // A good login reports user number 1.
                Assert.Equal(1, ((ULoggerLoginResponseData)login.Result).LogUser);
            }
        }

        [Fact]
        public void ControlDevice_SwitchesSetupModeThatLaterPingsReport()
        {
            DeviceIdent dev = StandIn();
            // Starts the gas-freely keep-alive mode. A later ping must report it as GasFreely, and
            // the Cancel action must bring the device's SetupAct back to 0.
            Run(new ULoggerControlDeviceThd(1, table, dev), new ULoggerControlDeviceRequestData { Action = ULoggerControlDeviceEnum.GasFreelyMode_KeepAlive_Start });

            var ping = Run(new ULoggerPingOpThread(2, table, dev), null);
            Assert.Equal(SetupActEnum.GasFreely, ((ULoggerPingResponseData)ping.Result).WhatSetupActSays);

            Run(new ULoggerControlDeviceThd(3, table, dev), new ULoggerControlDeviceRequestData { Action = ULoggerControlDeviceEnum.GasFreelyMode_Cancel });
            Assert.Equal(0, device.SetupAct);
        }

        [Fact]
        public void DeactAlarms_EndsTheAlarmAndRefusesPinOver9999()
        {
            DeviceIdent dev = StandIn();
            // Pin 10000 is refused by Start itself, so the exception reaches the caller at once,
            // without Join.
            Assert.Throws<ArgumentOutOfRangeException>(() => new ULoggerDeactAlarmsThd(1, table, dev).Start(new ULoggerDeactAlarmsRequestData { Switch = ULoggerDeactAlarmSwitchEnum.Alarm2, Pin = 10000 }));

            // 9999 is the highest accepted PIN. The op must succeed and leave device.ActiveAlarms
            // at 5.
            var op = Run(new ULoggerDeactAlarmsThd(2, table, dev), new ULoggerDeactAlarmsRequestData { Switch = ULoggerDeactAlarmSwitchEnum.Alarm2, Pin = 9999 });

            Assert.False(op.IsFailed);
            Assert.Equal(5, device.ActiveAlarms);
        }

        /// <summary>
        /// The stand-in takes the mode only with the nonce of the last ping.
        /// </summary>
        [Fact]
        public void EnterServiceMode_SendsModeWithNonceOfStartComm()
        {
            // No ping is run first; the nonce the device checks comes from the op's own start of
            // communication.
            var op = Run(new ULoggerEnterServiceModeOpThread(1, table, StandIn()), new ULoggerEnterServiceModeRequestData { Mode = ULoggerEnterServiceModeEnum.OperationStatus });

            Assert.False(op.IsFailed);
            Assert.Equal(2, device.ServiceMode);
        }

        [Fact]
        public void FlashErase_ErasesEverySectorOfThePart()
        {
            DeviceIdent dev = StandIn();
            var op = Run(new ULoggerFlashEraseOpThread(1, table, dev), new ULoggerFlashEraseRequestData { Switch = ULoggerFlashEraseRequestData.ULoggerFlashErasePartEnum.AllRecords });

            // ProgressRatio must end at 1.0. The 0x1C0000 bytes from FlashAddress must all read
            // 0xFF (erased), while the first configuration byte must not, so AllRecords leaves the
            // configuration alone.
            Assert.Equal(1.0, op.ProgressRatio);
            Assert.All(device.ReadFlash(ULoggerDevice.FlashAddress, 0x1C0000), b => Assert.Equal(0xFF, b));
            Assert.NotEqual(0xFF, device.ReadFlash(ULoggerDevice.ConfAddress, 1)[0]);
        }

        /// <summary>
        /// The sections, the device info and the RTC, each from its own address.
        /// </summary>
        [Fact]
        public void ReadConfiguration_GivesTheBytesTheDeviceHolds()
        {
            var op = Run(new ULoggerReadConfigurationOpThread(1, table, StandIn()), new ULoggerReadConfRequestData { ReadDeviceInfoData = true });

            var result = (ULoggerReadConfResponseData)op.Result;
            // Each part is compared byte for byte with what the device holds at the op's own
            // address constants; the device info is 512 bytes.
            Assert.Equal(device.ReadFlash(ULoggerReadConfigurationOpThread.ConfAddress, ULoggerReadConfigurationOpThread.ConfLength), result.ConfData);
            Assert.Equal(device.ReadFlash(ULoggerReadConfigurationOpThread.DeviceInfoAddress, 512), result.DeviceInfoData);
            Assert.True(result.ReadFromRtcResponseData.ValidDtDevice);
            // The RTC reading is accepted if it is within 10 seconds of the host's DateTime.Now.
            Assert.True(Math.Abs((result.ReadFromRtcResponseData.DtDevice - DateTime.Now).TotalSeconds) < 10);
        }

        /// <summary>
        /// Another NConf than the device's makes it read the configuration; the setup mode stays on
        /// until the op is terminated.
        /// </summary>
        [Fact]
        public void KeepEditConfFromPcMode_AnswersAndKeepsSetupModeUntilTerminated()
        {
            // Not run through Run, because this op keeps running after its result is ready.
            var op = new ULoggerKeepEditConfFromPcModeOpThread(1, table, StandIn());
            op.Start(new ULoggerKeepEditConfFromPcModeRequestData { NConf = 0, readConfRequestData = new ULoggerReadConfRequestData() });
            // Waits up to 500 × 20 ms = 10 s for IsDone. Here IsDone means the result is ready,
            // not that the thread has ended.
            for (int i = 0; i < 500 && !op.IsDone; i++) { System.Threading.Thread.Sleep(20); }

            var result = (ULoggerKeepEditConfFromPcModeResponseData)op.Result;
            Assert.Equal(device.NConf, result.NConf);
            Assert.Equal(device.ReadFlash(ULoggerReadConfigurationOpThread.ConfAddress, ULoggerReadConfigurationOpThread.ConfLength), result.readConfResponseData.ConfData);
            // The thread must still be running after the result: Join(200) times out and the
            // device stays at SetupAct 2.
            Assert.False(op.Join(200));
            Assert.Equal(2, device.SetupAct);

            // Terminate must end the op within 5 s, without error, and take the device out of
            // setup mode.
            op.Terminate();
            Assert.True(op.Join(5000));
            Assert.Equal(0, device.SetupAct);
            Assert.False(op.IsFailed);
        }

        [Fact]
        public void Ping_AfterDeviceDroppedLink_OpensItAfresh()
        {
            device = new ULoggerDevice(SerialNumber, null, null);
            // This test serves the device through its own TcpPeer. The handler passes whatever
            // TakeRequest finds in the received bytes to device.Answer, and answers nothing while
            // TakeRequest finds no request.
            using (var peer = new TcpPeer(bytes => { var request = StandInListener.TakeRequest(bytes); return request == null ? null : device.Answer(request); }))
            {
                var dev = new DeviceIdent { DevType = DevType.uLogger, SerialNumber = SerialNumber, ConnIdent = new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = peer.Port } };
                Assert.False(Run(new ULoggerPingOpThread(1, table, dev), null).IsFailed);

                peer.DropClient();
                // This ping meets the dropped link and may fail; the next one runs on a new link.
                Run(new ULoggerPingOpThread(2, table, dev), null);
                // The third ping must succeed, showing that the table opened a new link after the
                // drop.
                Assert.False(Run(new ULoggerPingOpThread(3, table, dev), null).IsFailed);
            }
        }

        [Fact]
        public void Op_WithSilentDevice_FailsWithTimeout()
        {
            // The peer accepts the connection but never answers. The op must still finish within
            // Run's 10 seconds and fail with a DevCommException.
            using (var peer = new TcpPeer(bytes => null))
            {
                var dev = new DeviceIdent { DevType = DevType.uLogger, SerialNumber = SerialNumber, ConnIdent = new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = peer.Port } };
                var op = Run(new ULoggerPingOpThread(1, table, dev), null);

                Assert.IsType<DevCommException>(op.Error);
            }
        }
    }
}
