using System;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.Service;

namespace Melvitia.CommService
{
    /// <summary>
    /// The start of the service: reads App.config, opens a ServiceHost for each contract on its
    /// net.tcp address, runs until stopped (Ctrl+C) and closes the hosts.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var settings = ServiceSettings.Load(ConfigurationManager.AppSettings);
            using (var service = new CommServiceWcf(settings))
            using (var detector = new DetectorService(settings))
            {
                ServiceHost host = OpenHost(service, typeof(ICommServiceWcf), settings.CommServiceAddress);
                ServiceHost detectorHost = OpenHost(detector, typeof(IDetectorService), settings.DetectorServiceAddress);
                Console.WriteLine($"{Consts.COMM_SVC_DISPLAY_NAME}: ICommServiceWcf on {settings.CommServiceAddress}, IDetectorService on {settings.DetectorServiceAddress}");

                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
                detectorHost.Close();
                host.Close();
            }

            return 0;
        }

        /// <summary>
        /// The binding of every contract, for the service and its clients: net.tcp without
        /// security, messages up to 16 MiB (a configuration is 66048 bytes).
        /// </summary>
        public static NetTcpBinding CreateBinding()
        {
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = 16 * 1024 * 1024 };
            binding.ReaderQuotas.MaxArrayLength = 16 * 1024 * 1024;
            return binding;
        }

        public static ServiceHost OpenHost(object service, Type contract, string address)
        {
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(contract, CreateBinding(), address);
            host.Open();
            return host;
        }
    }
}
