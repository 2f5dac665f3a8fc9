using System.Collections.Specialized;
using Melvitia.CommunicationLibrary.Configurations;

namespace Melvitia.CommService
{
    /// <summary>
    /// The settings of the service from the appSettings of App.config: the address of each
    /// contract, the detector's USB watch interval and Ethernet search (address, port, time), and
    /// each int property of the link time-outs and the protocol configuration under
    /// the key "PhysicalLayer.Name" or "BeltevoProtocol.Name" (a missing key keeps the default).
    /// </summary>
    public class ServiceSettings
    {
        public string CommServiceAddress { get; private set; }
        public string DetectorServiceAddress { get; private set; }
        public int UsbWatchIntervalMs { get; private set; }
        public string EthernetSearchAddress { get; private set; }
        public int EthernetSearchPort { get; private set; }
        public int EthernetSearchTimeMs { get; private set; }
        public PhysicalLayerTimeouts PhysicalLayerTimeouts { get; } = new PhysicalLayerTimeouts();
        public BeltevoProtocolWithPNConfiguration BeltevoProtocolConfiguration { get; } = new BeltevoProtocolWithPNConfiguration();

        public static ServiceSettings Load(NameValueCollection appSettings)
        {
            var settings = new ServiceSettings
            {
                CommServiceAddress = appSettings["CommServiceAddress"],
                DetectorServiceAddress = appSettings["DetectorServiceAddress"],
                UsbWatchIntervalMs = int.Parse(appSettings["UsbWatchIntervalMs"]),
                EthernetSearchAddress = appSettings["EthernetSearchAddress"],
                EthernetSearchPort = int.Parse(appSettings["EthernetSearchPort"]),
                EthernetSearchTimeMs = int.Parse(appSettings["EthernetSearchTimeMs"]),
            };
            Apply(settings.PhysicalLayerTimeouts, "PhysicalLayer.", appSettings);
            Apply(settings.BeltevoProtocolConfiguration, "BeltevoProtocol.", appSettings);
            return settings;
        }

        private static void Apply(object target, string prefix, NameValueCollection appSettings)
        {
            foreach (var property in target.GetType().GetProperties())
            {
                string value = appSettings[prefix + property.Name];
                if (value != null && property.PropertyType == typeof(int))
                {
                    property.SetValue(target, int.Parse(value));
                }
            }
        }
    }
}
