using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using DeviceStandIn;
using Melvitia.CommService;
using Melvitia.CommService.Common;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.ExternalLibrary;
using Melvitia.XPortInterfaceDataTypes;
using Xunit;
using Program = Melvitia.CommService.Program;

namespace MelvitiaTests.Service
{
    /// <summary>
    /// Callbacks are not marshalled to a synchronization context and may run concurrently, so they
    /// can arrive while the test thread is blocked in Next. The BlockingCollection takes concurrent
    /// adds.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DetectorCallbackRecorder : IDetectorCallback
    {
        public readonly BlockingCollection<string> Events = new BlockingCollection<string>();

        public void DevicePlugged(DeviceIdent deviceIdent) => Events.Add("plugged " + deviceIdent.ConnIdent);
        public void DeviceUnplugged(DeviceIdent deviceIdent) => Events.Add("unplugged " + deviceIdent.ConnIdent);

        /// <summary>
        /// A final call with an empty list records just "last:".
        /// </summary>
        public void EthernetSearchResult(List<XPortInterfaceItem> deviceIdentList, bool isLastResult) =>
            Events.Add((isLastResult ? "last:" : "batch:") + string.Join(",", deviceIdentList.Select(i => $"{i.SerialNumber}@{i.Address}:{i.Port}")));

        /// <summary>
        /// Returns null on timeout, so a missing event fails the assertion instead of hanging the
        /// test.
        /// </summary>
        public string Next(int timeoutMs = 5000) => Events.TryTake(out string next, timeoutMs) ? next : null;
    }

    /// <summary>
    /// The detector hosted as Program hosts it, called through a duplex client over net.tcp on
    /// 127.0.0.1.
    /// </summary>
    [Collection("DriverStandIns")]
    public sealed class DetectorServiceTests : IDisposable
    {
        private readonly int searchPort = CommServiceWcfTests.FreePort();
        private readonly DetectorService service;
        private readonly ServiceHost host;
        private readonly DuplexChannelFactory<IDetectorService> factory;
        private readonly DetectorCallbackRecorder recorder = new DetectorCallbackRecorder();
        private readonly IDetectorService client;

        public DetectorServiceTests()
        {
            Environment.SetEnvironmentVariable(StandInAddressBook.FtdiVariable, "FT0001=127.0.0.1:" + CommServiceWcfTests.FreePort());
            Environment.SetEnvironmentVariable(StandInAddressBook.UsbHidVariable, null);
            string address = $"net.tcp://127.0.0.1:{CommServiceWcfTests.FreePort()}/Detector";
            service = new DetectorService(CommServiceWcfTests.Settings(null, address, searchPort));
            host = Program.OpenHost(service, typeof(IDetectorService), address);
            factory = new DuplexChannelFactory<IDetectorService>(new InstanceContext(recorder), Program.CreateBinding(), address);
            client = factory.CreateChannel();
            // Without Subscribe no plug or search events reach the recorder.
            client.Subscribe();
        }

        public void Dispose()
        {
            // Abort drops the client channel at once rather than closing it gracefully, then the
            // host and service shut down.
            factory.Abort();
            host.Close();
            service.Dispose();
        }

        [Fact]
        public void UsbDevice_PluggedAndUnpluggedGoToSubscriberUntilUnsubscribe()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable(StandInAddressBook.FtdiVariable).Split(':').Last());
            // A listener on the configured port makes the device appear. Disposing it produces the
            // unplugged event.
            using (new StandInListener(new ULoggerDevice(1, null, null), port))
            {
                Assert.Equal("plugged ConnectionIdentFtdid2xx(FT0001, 0)", recorder.Next());
            }
            Assert.Equal("unplugged ConnectionIdentFtdid2xx(FT0001, 0)", recorder.Next());

            client.Unsubscribe();
            using (new StandInListener(new ULoggerDevice(1, null, null), port))
            {
                // After Unsubscribe, a full second with no event shows that callbacks stopped.
                Assert.Null(recorder.Next(1000));
            }
        }

        /// <summary>
        /// Two XPort modules answer the search; atOnce hands each on as it comes, else in one batch.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EthernetSearch_FindsBothModulesAndTheirDevicesBySerialNumber(bool atOnce)
        {
            // The search goes to the loopback broadcast address on the port given to the service.
            // The listeners bind port 0 and report their assigned port.
            var search = new IPEndPoint(IPAddress.Parse("127.255.255.255"), searchPort);
            using (var first = new StandInListener(new ULoggerDevice(11111111, null, null), 0, search))
            using (var second = new StandInListener(new ULoggerDevice(22222222, null, null), 0, search))
            {
                client.StartFindEthernetDevice(atOnce);

                var modules = new[] { $"11111111@127.0.0.1:{first.Port}", $"22222222@127.0.0.1:{second.Port}" };
                if (atOnce)
                {
                    // Arrival order between modules isn't fixed, so batches are sorted before
                    // comparing. An empty "last:" ends the search.
                    var batches = new[] { recorder.Next(), recorder.Next() };
                    Assert.Equal(modules.Select(m => "batch:" + m), batches.OrderBy(b => b));
                    Assert.Equal("last:", recorder.Next());
                }
                else
                {
                    string last = recorder.Next();
                    Assert.StartsWith("last:", last);
                    // Substring(5) drops the "last:" prefix, leaving the comma-joined modules.
                    Assert.Equal(modules, last.Substring(5).Split(',').OrderBy(m => m));
                }

                // The lookup uses the devices found by the search. An unknown serial gives false
                // and a null item.
                Assert.True(client.GetDeviceBySN(22222222, out Command0x4EItem item));
                Assert.Equal(second.Port, item.Port);
                Assert.False(client.GetDeviceBySN(33333333, out item));
                Assert.Null(item);
            }
        }
    }
}
