/*
 * Keeps one link and one protocol per device identity, made on first use and reused by every later
 * command to the same identity. Execute holds that device's monitor for the whole command, so only
 * one exchange, or one tightly coupled handler's sequence, uses a link at a time. The link is
 * given its parameters and opened when needed before each exchange, and closed when an exchange
 * throws anything but a DevCommException. Dispose takes the table lock and then each device's lock
 * before it disposes the links and empties the table.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol;
using Melvitia.Exceptions.DevComm;
using Melvitia.Types;

namespace Melvitia.CommService.Logic.OperationThreads
{
    /// <summary>
    /// Runs the commands of the operations, one at a time for each device: one link per device,
    /// made from the type of its ConnectionIdent, and one protocol, chosen by its DevType.
    /// </summary>
    public class CmdsTable : IDisposable
    {
        private readonly PhysicalLayerTimeouts timeouts;
        private readonly BeltevoProtocolWithPNConfiguration beltevoConfiguration;
        /// <summary>
        /// Entries are removed only by Dispose. Each Device object is also the monitor that Execute
        /// and Dispose lock on.
        /// </summary>
        private readonly Dictionary<DeviceIdent, Device> devices = new Dictionary<DeviceIdent, Device>();

        private class Device
        {
            public Communication Comm;
            public Protocol Protocol;
        }

        public CmdsTable(PhysicalLayerTimeouts timeouts, BeltevoProtocolWithPNConfiguration beltevoConfiguration)
        {
            this.timeouts = timeouts;
            this.beltevoConfiguration = beltevoConfiguration;
        }

        /// <summary>
        /// Only creates the link object. Execute sets its parameters and opens it before each
        /// exchange.
        /// </summary>
        private Communication CreateCommunication(ConnectionIdent connIdent)
        {
            switch (connIdent)
            {
                case ConnectionIdentSerialPort _: return new CommunicationSerialPort(timeouts);
                case ConnectionIdentTCPIP _: return new CommunicationTCPIP(timeouts);
                case ConnectionIdentUDP _: return new CommunicationUDP(timeouts);
                case ConnectionIdentFtdid2xx _: return new CommunicationFTDID2xx(timeouts);
                case ConnectionIdentUsbHid _: return new CommunicationUsbHid(timeouts);
                default: throw new ArgumentException("Unknown connection type: " + connIdent);
            }
        }

        /// <summary>
        /// The protocol is built on comm, so a device's protocol always talks over that device's
        /// own link.
        /// </summary>
        private Protocol CreateProtocol(DevType devType, Communication comm)
        {
            switch (devType)
            {
                case DevType.uLogger: return new ULoggerProtocol.ULoggerProtocol(comm, beltevoConfiguration);
                case DevType.Multilogger: return new MultiloggerProtocol(comm, beltevoConfiguration);
                case DevType.SgxSensor: return new SgxSensorProtocol(comm, beltevoConfiguration);
                default: throw new ArgumentException("No protocol for device type " + devType);
            }
        }

        /// <summary>
        /// The lock makes lookup and add one step, so two threads asking for the same new identity
        /// get the same Device. If a Create method throws, nothing is added.
        /// </summary>
        private Device GetDevice(DeviceIdent deviceIdent)
        {
            lock (devices)
            {
                if (!devices.TryGetValue(deviceIdent, out Device device))
                {
                    var comm = CreateCommunication(deviceIdent.ConnIdent);
                    device = new Device { Comm = comm, Protocol = CreateProtocol(deviceIdent.DevType, comm) };
                    devices.Add(deviceIdent, device);
                }

                return device;
            }
        }

        /// <summary>
        /// Runs the command once the device's link is free: its tightly coupled handler, which holds
        /// the link for its whole sequence, or its one exchange. An escaping exception becomes the
        /// command's error. False when terminated said stop before the command ran.
        /// </summary>
        public bool Execute(Command cmd, Func<bool> terminated)
        {
            // This call is outside the try, so an unknown connection or device type throws to the
            // caller instead of becoming the command's error.
            Device device = GetDevice(cmd.DeviceIdent);

            // Polls in 20 ms steps so terminated is checked while another command holds the link.
            // On false, cmd is untouched and SuccDone stays true, so callers must check the return
            // value.
            while (!Monitor.TryEnter(device, 20))
            {
                if (terminated())
                {
                    return false;
                }
            }

            try
            {
                // Takes the parameters from the deviceIdent argument on each call, but always uses
                // this device's link and protocol.
                Command.GeneralCommandDelegate generalCommand = (deviceIdent, request, response) =>
                {
                    device.Comm.SetCommunicationParam(deviceIdent.ConnIdent);
                    if (!device.Comm.IsOpen())
                    {
                        device.Comm.Open();
                    }

                    try
                    {
                        device.Protocol.Send(request, response);
                    }
                    catch (Exception ex) when (!(ex is DevCommException))
                    {
                        // The link itself failed (a device that restarted drops its connection):
                        // closed, it is opened afresh by the next command.
                        try { device.Comm.Close(); } catch (Exception) { }
                        throw;
                    }
                };

                // The handler may call generalCommand any number of times while the monitor stays
                // held.
                if (cmd.TightlyCoupledHandler != null)
                {
                    cmd.TightlyCoupledHandler(cmd, generalCommand);
                }
                else
                {
                    generalCommand(cmd.DeviceIdent, cmd.Request, cmd.Response);
                }
            }
            catch (Exception ex)
            {
                // Also catches DevCommException, which leaves the link open.
                cmd.SetError(ex);
            }
            finally
            {
                // Released on every path, so a failed command never blocks the next one.
                Monitor.Exit(device);
            }

            // True also when the command failed; that failure is only in cmd.SuccDone.
            return true;
        }

        public void Dispose()
        {
            lock (devices)
            {
                foreach (Device device in devices.Values)
                {
                    // Waits for a command running on this device before its link is disposed.
                    lock (device)
                    {
                        try { device.Comm.Dispose(); } catch (Exception) { }
                    }
                }

                // A later Execute builds fresh links for the same identities.
                devices.Clear();
            }
        }
    }
}
