/*
 * Decodes a fixed 56-byte Multilogger ping reply into named fields. The constructor does all the
 * parsing: it keeps the raw buffer in data and slices it at fixed offsets, so each other stored
 * property is set once there. WhatSetupActSays interprets SetupAct through SetupActHelper each
 * time it is read.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Melvitia.CommService.Common.Common;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    public class MultiloggerPingResponseData : MultiloggerResponseData, IPingResponseData
    {
        [DataMember]
        public byte[] data { get; private set; }

        [DataMember]
        public byte Scom { get; private set; }

        [DataMember]
        public UInt16 Kind { get; private set; }

        [DataMember]
        public int SerialNumber { get; private set; }

        [DataMember]
        public string DeviceDescription { get; private set; }

        [DataMember]
        public byte[] NB { get; private set; }

        [DataMember]
        public byte[] FW { get; private set; }

        [DataMember]
        public byte[] Fwx { get; private set; }

        [DataMember]
        public byte NConf { get; private set; }

        [DataMember]
        public byte SetupAct { get; private set; }

        [DataMember]
        public byte CustID { get; private set; }

        [DataMember]
        public byte SwApi { get; private set; }

        public MultiloggerPingResponseData(byte[] data)
        {
            if (data == null) throw new ArgumentNullException();
            // Only a length of exactly 56 is accepted, because the offsets below reach data[55].
            if (data.Length != 56) throw new ArgumentOutOfRangeException();

            this.data = data;
            Scom = data[0];
            // Kind is a single byte widened to UInt16, so its value is always 0–255.
            Kind = data[1];
            // The serial number is read starting at offset 2 and uses bytes 2–5, because the
            // description begins at offset 6.
            SerialNumber = Melvitia.Utils.ConvertUtils.Numerics.BcdSnToInt(data, 2);
            // Bytes 6–37 (32 bytes) are decoded with the system default encoding. Trailing '\0'
            // and 'ÿ' characters are then stripped, and TrimEnd with an empty array removes any
            // trailing whitespace left after that.
            DeviceDescription = Encoding.Default.GetString(data, 6, 32).TrimEnd(new char[] { '\0', 'ÿ' }).TrimEnd(new char[0]);
            NB = new byte[8];
            // The rest of the layout is NB at bytes 38–45, FW at 46–47 and Fwx at 48–51, followed
            // by single bytes NConf 52, SetupAct 53, CustID 54 and SwApi 55. Each array is a fresh
            // copy of its slice.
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

        public SetupActEnum WhatSetupActSays { get { return SetupActHelper.WhatSetupActSays(SetupAct); } }
    }
}
