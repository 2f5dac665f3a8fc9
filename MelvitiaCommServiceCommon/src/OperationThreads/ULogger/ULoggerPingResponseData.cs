/*
 * Parses a 56-byte ping reply into identity fields: kind, BCD serial number, a text description,
 * version bytes and configuration bytes. The second constructor also accepts a longer frame: it
 * parses only the first 56 bytes and then keeps the whole array in data. That constructor also
 * records whether the device asks for a login.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Melvitia.Utils.ConvertUtils;
using Melvitia.CommService.Common.Common;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    [DataContract]
    public class ULoggerPingResponseData : ULoggerResponseData, IPingResponseData
    {
        #region DataMembers
        [DataMember]
        public byte[] data { get; private set; }

        [DataMember]
        public byte Scom { get; private set; }

        [DataMember]
        public UInt16 Kind { get; private set; }


        [DataMember]
        public Int32 SerialNumber { get; private set; }


        [DataMember]
        public String DeviceDescription { get; private set; }


        [DataMember]
        public byte[] NB { get; private set; }

        [DataMember]
        public byte[] FW { get; private set; }

        [DataMember]
        public byte[] Fwx { get; private set; }

        [DataMember]
        public Byte NConf { get; private set; }

        [DataMember]
        public Byte SetupAct { get; private set; }

        [DataMember]
        public Byte CustID { get; private set; }

        [DataMember]
        public Byte SwApi { get; private set; }

        /// <summary>
        /// The device asks for a login before other commands.
        /// </summary>
        [DataMember]
        public bool SecureCommRequested { get; private set; }
        #endregion


        #region CTOR
        public ULoggerPingResponseData(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }

            // Only exactly 56 bytes pass here; the second constructor cuts longer frames down
            // before calling this one.
            if (data.Length != 56)
            {
                throw new ArgumentOutOfRangeException();
            }

            this.data = data;

            Scom = data[0];

            // Only byte 1 is read, so Kind ranges from 0 to 255 despite its 16-bit type.
            Kind = data[1];
            SerialNumber = Numerics.BcdSnToInt(data, 2);

            // Bytes 6 to 37 are decoded with the system default encoding, and trailing NUL and 'ÿ'
            // characters are removed. 'ÿ' is what 0xFF padding becomes under common single-byte
            // code pages. The empty-array TrimEnd then strips trailing whitespace.
            DeviceDescription = System.Text.Encoding.Default.GetString(data, 6, 32).TrimEnd(new char[] { '\0', 'ÿ' }).TrimEnd(new char[0]);

            NB = new byte[8];
            // Copies are taken from bytes 38 to 45, 46 to 47 and 48 to 51, so they do not share
            // memory with data.
            Array.Copy(data, 38, NB, 0, 8);
            FW = new byte[2];
            Array.Copy(data, 46, FW, 0, 2);
            Fwx = new byte[4];
            Array.Copy(data, 48, Fwx, 0, 4);

            NConf = data[52];
            SetupAct = data[53];

            CustID = data[54];
            SwApi = data[55];
        }

        /// <summary>
        /// Parses the first 56 bytes of a ping frame of 56 bytes or more; unknown6 (byte 3 of the
        /// memory page that a 56-byte device is asked for) says whether the device asks for a login.
        /// </summary>
        public ULoggerPingResponseData(byte[] data, byte unknown6)
            : this(data != null && data.Length > 56 ? data.Take(56).ToArray() : data)
        {
            // Replaces the 56-byte copy with the full frame. After this constructor, data can be
            // longer than the fields parsed from it.
            this.data = data;
            SecureCommRequested = unknown6 != 0;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Computed from SetupAct on each read and, without a DataMember attribute, not serialized.
        /// </summary>
        public Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.SetupActEnum WhatSetupActSays
        {
            get
            {
                return CommunicationLibraryCommon.Protocols.BeltevoProtocols.SetupActHelper.WhatSetupActSays(SetupAct);
            }
        }
        #endregion
    }
}
