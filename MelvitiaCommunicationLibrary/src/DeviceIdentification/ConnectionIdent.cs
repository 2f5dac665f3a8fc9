/*
 * Identifies the link to a device as a value. Each subclass returns its parameters in a fixed
 * order from GetParameters, and the base class derives equality, hash code and text from that one
 * array, so a parameter left out of it is ignored by all three. The KnownType list lets the
 * abstract type be serialized as any of the five subclasses. IntfEqualityComparer matches links on
 * fewer parameters, ignoring for instance the baud rate.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.Serialization;

namespace Melvitia.CommunicationLibrary.DeviceIdentification
{
    /// <summary>
    /// The kind of link to a device and its parameters; equal when of the same type with equal
    /// parameters.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ConnectionIdentSerialPort))]
    [KnownType(typeof(ConnectionIdentFtdid2xx))]
    [KnownType(typeof(ConnectionIdentTCPIP))]
    [KnownType(typeof(ConnectionIdentUDP))]
    [KnownType(typeof(ConnectionIdentUsbHid))]
    public abstract class ConnectionIdent : ICloneable
    {
        /// <summary>
        /// Every parameter, in a fixed order.
        /// </summary>
        protected abstract object[] GetParameters();

        /// <summary>
        /// A shallow copy. The shown subclasses hold only strings, numbers and enums, so the copy
        /// and the original share nothing that can be changed in place.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            // The runtime types must match exactly. The parameters are then compared pairwise with
            // Equals, and boxed numbers and enums compare by value: a serial port COM3 at 9600
            // baud differs from COM3 at 19200.
            return obj != null && obj.GetType() == GetType() && GetParameters().SequenceEqual(((ConnectionIdent)obj).GetParameters());
        }

        public override int GetHashCode()
        {
            // Starts from the type's hash and folds in each parameter as hash*31 plus its hash,
            // with a null counting as 0. Equal objects have equal types and parameters, so they
            // get equal hashes.
            return GetParameters().Aggregate(GetType().GetHashCode(), (hash, p) => hash * 31 + (p == null ? 0 : p.GetHashCode()));
        }

        public override string ToString()
        {
            // A null parameter prints as empty, e.g. ConnectionIdentSerialPort(COM3, 9600, 8,
            // None, One).
            return GetType().Name + "(" + string.Join(", ", GetParameters()) + ")";
        }
    }

    [DataContract]
    public class ConnectionIdentSerialPort : ConnectionIdent
    {
        [DataMember] public string NameSerialPort { get; set; }
        [DataMember] public int Baudrate { get; set; }
        [DataMember] public int Databits { get; set; }
        [DataMember] public Parity Parity { get; set; }
        [DataMember] public StopBits StopBits { get; set; }

        /// <summary>
        /// The order must stay the same from call to call, since Equals compares the arrays
        /// position by position.
        /// </summary>
        protected override object[] GetParameters()
        {
            return new object[] { NameSerialPort, Baudrate, Databits, Parity, StopBits };
        }
    }

    [DataContract]
    public class ConnectionIdentFtdid2xx : ConnectionIdent
    {
        [DataMember] public string SerialNumber { get; set; }
        [DataMember] public uint Baudrate { get; set; }

        protected override object[] GetParameters()
        {
            return new object[] { SerialNumber, Baudrate };
        }
    }

    [DataContract]
    public class ConnectionIdentTCPIP : ConnectionIdent
    {
        [DataMember] public string Address { get; set; }
        [DataMember] public int Port { get; set; }

        protected override object[] GetParameters()
        {
            return new object[] { Address, Port };
        }
    }

    [DataContract]
    public class ConnectionIdentUDP : ConnectionIdent
    {
        [DataMember] public string Address { get; set; }
        [DataMember] public int Port { get; set; }

        protected override object[] GetParameters()
        {
            return new object[] { Address, Port };
        }
    }

    [DataContract]
    public class ConnectionIdentUsbHid : ConnectionIdent
    {
        [DataMember] public uint VendorIdInt { get; set; }
        [DataMember] public uint ProductIdInt { get; set; }
        [DataMember] public string SerialNumber { get; set; }

        protected override object[] GetParameters()
        {
            return new object[] { VendorIdInt, ProductIdInt, SerialNumber };
        }
    }

    /// <summary>
    /// Equal when the parameters that can change only on a closed link agree: the port name, the
    /// FTDI serial number, the address and port, or all three USB HID parameters.
    /// </summary>
    public class IntfEqualityComparer : IEqualityComparer<ConnectionIdent>
    {
        public bool Equals(ConnectionIdent x, ConnectionIdent y)
        {
            // Two nulls also come out unequal, and links of different kinds never match.
            if (x == null || y == null || x.GetType() != y.GetType())
            {
                return false;
            }

            switch (x)
            {
                case ConnectionIdentSerialPort s:
                    // Only the port name counts; baud rate, data bits, parity and stop bits are
                    // ignored.
                    return s.NameSerialPort == ((ConnectionIdentSerialPort)y).NameSerialPort;
                case ConnectionIdentFtdid2xx f:
                    // The baud rate is ignored.
                    return f.SerialNumber == ((ConnectionIdentFtdid2xx)y).SerialNumber;
                case ConnectionIdentTCPIP t:
                    return t.Address == ((ConnectionIdentTCPIP)y).Address && t.Port == ((ConnectionIdentTCPIP)y).Port;
                case ConnectionIdentUDP u:
                    return u.Address == ((ConnectionIdentUDP)y).Address && u.Port == ((ConnectionIdentUDP)y).Port;
                default:
                    // USB HID, and any other type, falls back to the full Equals, which compares
                    // all its parameters.
                    return x.Equals(y);
            }
        }

        public int GetHashCode(ConnectionIdent obj)
        {
            // Hashes only the type, which is the same for any two items Equals can match, whatever
            // fields that type compares; every link of one kind lands in the same bucket.
            return obj == null ? 0 : obj.GetType().GetHashCode();
        }
    }
}
