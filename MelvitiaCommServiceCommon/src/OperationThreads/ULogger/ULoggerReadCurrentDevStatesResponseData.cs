/*
 * Parses the fixed 30-byte ULogger reply about the current device state into serializable fields.
 * The constructor checks the array, keeps a reference to it, and then slices it at fixed offsets.
 * The percentage bytes lose their top bit and are clamped to 100. RecordPointerAddr is not stored:
 * it is rebuilt from A2, A1 and A0 on every read and checked against an upper bound.
 * PingResponseData is not filled here and stays null until a caller assigns it. ToString prints
 * every field, several of them in binary or hex.
 */
using System;
using System.Text;
using System.Runtime.Serialization;

using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Utils.ConvertUtils;



namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci odpovědi na požadavek přečtení stavu čidla ULogger
    /// </summary>

    #region class ULoggerReadCurrentDevStatesResponseData


    [DataContract]
    public class ULoggerReadCurrentDevStatesResponseData : ULoggerResponseData
    {
        #region DataMembers

        /// <summary>
        /// Holds the caller's array, not a copy.
        /// </summary>
        [DataMember]
        public byte[] data { get; private set; }
        [DataMember]
        public int SerialNumber { get; private set; }
        [DataMember]
        public byte NConf { get; private set; }
        [DataMember]
        public byte SetupAct { get; private set; }
        /// <summary>
        /// Built by AStateHelper.ByteArrayToAState from bytes 6 and 7.
        /// </summary>
        [DataMember]
        public ushort AState { get; private set; }
        /// <summary>
        /// Holds one alarm bit per channel. It is stored raw and decoded later by the channel code.
        /// </summary>
        [DataMember]
        public byte Alarm1 { get; private set; }
        [DataMember]
        public byte Alarm2 { get; private set; }
        /// <summary>
        /// Clamped to 0..100 in the constructor.
        /// </summary>
        [DataMember]
        public byte MemOccP { get; private set; }
        [DataMember]
        public byte TimeZone { get; private set; }
        /// <summary>
        /// Raw 4-byte device time, copied from offsets 12..15. ToString decodes it with
        /// DateTimeUtils.BytesToDateTime.
        /// </summary>
        [DataMember]
        public byte[] ATime { get; private set; }
        [DataMember]
        public byte[] IntTemp { get; private set; }
        /// <summary>
        /// Big-endian. For example, bytes 20 = 0x01 and 21 = 0x2C give 300.
        /// </summary>
        [DataMember]
        public ushort PageId { get; private set; }
        [DataMember]
        public byte A2 { get; private set; }
        [DataMember]
        public byte A1 { get; private set; }
        [DataMember]
        public byte A0 { get; private set; }
        /// <summary>
        /// Has no DataMember and is computed on every read, so after deserialization it is rebuilt
        /// from the serialized A2, A1 and A0.
        /// </summary>
        public uint RecordPointerAddr
        {
            get
            {
                // A2 is the high byte. For example, A2 = 0x01, A1 = 0x00 and A0 = 0x10 give 65552.
                int RecordPointerValue = (A2 << 16) | (A1 << 8) | A0;
                // Three bytes allow up to 16777215, so any value above 2097147 throws when read,
                // not when the object is built.
                if ((uint)RecordPointerValue > 2097147)
                {
                    throw DevCommException.Create("ULoggerReadCurrentDevStatesResponseData.RecordPointerAddr: Record pointer out of bounds", DevCommErrorEnum.UndefinedMSCRecordPointer);
                }
                else
                {
                    return (uint)RecordPointerValue;
                }
            }
            
        }
        /// <summary>
        /// Only bit 0 of byte 25 counts. The other bits are ignored.
        /// </summary>
        [DataMember]
        public bool DevON { get; private set; }
        [DataMember]
        public byte Aux0 { get; private set; }
        [DataMember]
        public byte Aux1 { get; private set; }
        /// <summary>
        /// Clamped to 0..100 in the constructor.
        /// </summary>
        [DataMember]
        public byte BattP { get; private set; }
        [DataMember]
        public byte Reserve { get; private set; }
        /// <summary>
        /// The only member with a public setter, and the constructor does not set it.
        /// </summary>
        [DataMember]
        public ULoggerPingResponseData PingResponseData { get; set; }

        #endregion

        #region Constructors

        public ULoggerReadCurrentDevStatesResponseData(byte[] data)
        {
            if (null == data)
            {
                throw new ArgumentNullException();
            }

            // Exactly 30 bytes are required, and every offset up to 29 below relies on this.
            if (30 != data.Length)
            {
                throw new ArgumentOutOfRangeException();
            }

            this.data = data;

            // Decoded by Numerics.BcdSnToInt from offset 0. NConf follows at offset 4.
            this.SerialNumber = Melvitia.Utils.ConvertUtils.Numerics.BcdSnToInt(data, 0);
            this.NConf = data[4];
            this.SetupAct = data[5];
            this.AState = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.AStateHelper.ByteArrayToAState(data, 6);
            this.Alarm1 = data[8];
            this.Alarm2 = data[9];
            // The top bit is dropped before clamping. For example, 0xE4 becomes 0x64, which is
            // 100, and 0x7F becomes 127, which is clamped to 100.
            this.MemOccP = (byte)(data[10] & 0x7F);
            if (this.MemOccP > 100)
            {
                this.MemOccP = 100;
            }
            this.TimeZone = data[11];
            this.ATime = new byte[4];
            // Copies bytes 12..15 into a new array.
            Array.Copy(data, 12, this.ATime, 0, 4);
            this.IntTemp = new byte[4];
            // Copies bytes 16..19 as raw bytes. They are not decoded here.
            Array.Copy(data, 16, this.IntTemp, 0, 4);
            this.PageId = (ushort)((data[20] << 8) |
                                    data[21]);
            this.A2 = data[22];
            this.A1 = data[23];
            this.A0 = data[24];
            // Uses bit 0 only, so 0x03 also gives true.
            this.DevON = (data[25] & 1) == 1 ? true : false;
            this.Aux0 = data[26];
            this.Aux1 = data[27];
            // Same masking and clamping as MemOccP.
            this.BattP = (byte)(data[28] & 0x7F);
            if (this.BattP > 100)
            {
                this.BattP = 100;
            }
            this.Reserve = data[29];

        }
        
        #endregion

        #region ToString
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("SerialNumber: {0}", SerialNumber));
            sb.AppendLine(String.Format("NConf: {0}", NConf.ToString("X2")));
            sb.AppendLine(String.Format("SetupAct: bin{0}", Convert.ToString(SetupAct, 2).PadLeft(8, '0')));
            sb.AppendLine(String.Format("AState: hexstr{0}", AState.ToString("X4")));
            sb.AppendLine(String.Format("Alarm1: bin{0}", Convert.ToString(Alarm1, 2).PadLeft(8, '0')));
            sb.AppendLine(String.Format("Alarm2: bin{0}", Convert.ToString(Alarm2, 2).PadLeft(8, '0')));
            sb.AppendLine(String.Format("MemOccP: {0}", MemOccP));
            sb.AppendLine(String.Format("TimeZone: {0}", TimeZone));
            // The device time is decoded only for display. An undecodable ATime makes ToString
            // fail.
            sb.AppendLine(String.Format("ATime: {0}", Melvitia.Utils.ConvertUtils.DateTimeUtils.BytesToDateTime(ATime, 0)));
            // BitConverter.ToString prints dash-separated hex pairs, for example 01-02-03-04.
            sb.AppendLine(String.Format("IntTemp: hexstr{0}", System.BitConverter.ToString(IntTemp)));
            sb.AppendLine(String.Format("Pg: {0}", PageId));
            sb.AppendLine(String.Format("A2: {0}", A2));
            sb.AppendLine(String.Format("A1: {0}", A1));
            sb.AppendLine(String.Format("A0: {0}", A0));
            sb.AppendLine(String.Format("DevOn: {0}", DevON));
            sb.AppendLine(String.Format("Aux0: 0x{0}", Aux0.ToString("X2")));
            sb.AppendLine(String.Format("Aux1: 0x{0}", Aux1.ToString("X2")));
            sb.AppendLine(String.Format("BattP: {0}", BattP));
            sb.AppendLine(String.Format("Reserve: 0x{0}", Reserve.ToString("X2")));


            return sb.ToString();
        }
        #endregion
    }
    #endregion
 

}
