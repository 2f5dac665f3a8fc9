/*
 * Tells subscribers about device changes through their callback channels. A one-shot timer,
 * re-armed at the end of each run, compares a fresh USB scan against the previous snapshot and
 * reports the differences. An Ethernet search broadcasts one datagram on a pool task and collects
 * answers until the search time runs out. Each answer is cached by serial number for
 * GetDeviceBySN. The subscriber dictionary is shared by WCF calls, the timer and search tasks, and
 * Notify holds its lock while calling every callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Melvitia.CommService.Common;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Utils.ConvertUtils;
using Melvitia.XPortInterfaceDataTypes;

namespace Melvitia.CommService
{
    /// <summary>
    /// The service behind IDetectorService: tells its subscribers when the USB device list gains or
    /// loses a device, and what an Ethernet search finds. The search datagram is {0x4E}; an XPort
    /// module answers 0x4E and the serial number of its device in BCD from its own address and port
    /// (this service's choice; the device stand-in answers the same). Subscribers are kept by their
    /// session; a callback channel that fails is dropped.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DetectorService : IDetectorService, IDisposable
    {
        /// <summary>
        /// First byte of the search datagram, and the byte every accepted answer must start with.
        /// </summary>
        private const byte SearchCommand = 0x4E;

        private readonly ServiceSettings settings;
        /// <summary>
        /// Keyed by session id, so a second Subscribe from the same session replaces its channel
        /// instead of adding one.
        /// </summary>
        private readonly Dictionary<string, IDetectorCallback> subscribers = new Dictionary<string, IDetectorCallback>();
        /// <summary>
        /// Keeps the latest answer for each serial number across searches; entries are only added
        /// or replaced.
        /// </summary>
        private readonly Dictionary<int, Command0x4EItem> foundBySerialNumber = new Dictionary<int, Command0x4EItem>();
        /// <summary>
        /// Its period is Timeout.Infinite, so it fires once per arming; WatchUsbDevices re-arms it
        /// when done, and runs never overlap even when a scan is slow.
        /// </summary>
        private readonly Timer watcher;
        /// <summary>
        /// Snapshot from the previous scan, replaced at the end of each WatchUsbDevices run.
        /// </summary>
        private List<DeviceIdent> usbDevices;

        public DetectorService(ServiceSettings settings)
        {
            this.settings = settings;
            usbDevices = UsbDevices.Find();
            // The first scan happens here, so the first tick reports only changes made since
            // startup.
            watcher = new Timer(_ => WatchUsbDevices(), null, settings.UsbWatchIntervalMs, Timeout.Infinite);
        }

        public void Subscribe()
        {
            lock (subscribers)
            {
                subscribers[OperationContext.Current.SessionId] = OperationContext.Current.GetCallbackChannel<IDetectorCallback>();
            }
        }

        public void Unsubscribe()
        {
            lock (subscribers)
            {
                // Removing an unknown session does nothing.
                subscribers.Remove(OperationContext.Current.SessionId);
            }
        }

        /// <summary>
        /// Searches on a thread of its own. atOnce: each answer goes to the subscribers as it comes,
        /// then an empty batch marked last; else all answers in one batch marked last.
        /// </summary>
        public void StartFindEthernetDevice(bool atOnce)
        {
            Task.Run(() =>
            {
                var found = new List<XPortInterfaceItem>();
                using (var udp = new UdpClient { EnableBroadcast = true })
                {
                    udp.Send(new[] { SearchCommand }, 1, new IPEndPoint(IPAddress.Parse(settings.EthernetSearchAddress), settings.EthernetSearchPort));
                    DateTime end = DateTime.Now.AddMilliseconds(settings.EthernetSearchTimeMs);
                    while (DateTime.Now < end)
                    {
                        // Receives wait only for the time left in the search, and at least 1 ms,
                        // because 0 means wait without limit. With 3000 ms of search and 2400 ms
                        // gone, the timeout is 600.
                        udp.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds);
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        byte[] answer;
                        try
                        {
                            answer = udp.Receive(ref from);
                        }
                        catch (SocketException)
                        {
                            // A receive timeout raises SocketException and ends the search.
                            break;
                        }

                        // Answers must be exactly 5 bytes: the command byte followed by 4 BCD
                        // bytes starting at offset 1. Anything else is skipped.
                        if (answer.Length != 5 || answer[0] != SearchCommand)
                        {
                            continue;
                        }

                        // Address and port are taken from the sender's endpoint, not from the
                        // datagram.
                        var item = new XPortInterfaceItem { Address = from.Address.ToString(), Port = from.Port, SerialNumber = Numerics.BcdSnToInt(answer, 1) };
                        lock (foundBySerialNumber)
                        {
                            foundBySerialNumber[item.SerialNumber] = new Command0x4EItem { Address = item.Address, Port = item.Port, SerialNumber = item.SerialNumber };
                        }

                        if (atOnce)
                        {
                            // In atOnce mode each answer goes out by itself, marked not last, and
                            // found stays empty.
                            Notify(callback => callback.EthernetSearchResult(new List<XPortInterfaceItem> { item }, false));
                        }
                        else
                        {
                            found.Add(item);
                        }
                    }
                }

                // Sent even when nothing answered, so subscribers always get a batch marked last.
                Notify(callback => callback.EthernetSearchResult(found, true));
            });
        }

        public bool GetDeviceBySN(int serialNumber, out Command0x4EItem deviceItem)
        {
            lock (foundBySerialNumber)
            {
                return foundBySerialNumber.TryGetValue(serialNumber, out deviceItem);
            }
        }

        private void WatchUsbDevices()
        {
            List<DeviceIdent> now = UsbDevices.Find();
            // Contains compares by DeviceIdent's equality; a device in both lists produces no
            // callback.
            foreach (DeviceIdent plugged in now.Where(d => !usbDevices.Contains(d)))
            {
                Notify(callback => callback.DevicePlugged(plugged));
            }
            foreach (DeviceIdent unplugged in usbDevices.Where(d => !now.Contains(d)))
            {
                Notify(callback => callback.DeviceUnplugged(unplugged));
            }

            usbDevices = now;
            // Re-armed only after the comparison and the snapshot update.
            watcher.Change(settings.UsbWatchIntervalMs, Timeout.Infinite);
        }

        private void Notify(Action<IDetectorCallback> call)
        {
            lock (subscribers)
            {
                // A copy is iterated so a failed subscriber can be removed inside the loop.
                foreach (var subscriber in subscribers.ToList())
                {
                    try
                    {
                        call(subscriber.Value);
                    }
                    catch (Exception)
                    {
                        // Any exception from a callback removes that subscriber for good.
                        subscribers.Remove(subscriber.Key);
                    }
                }
            }
        }

        public void Dispose()
        {
            watcher.Dispose();
        }
    }
}
