/*
 * Parses one fixed 26-byte device-state frame into named fields, all in the constructor. Every
 * parsed property has a private setter, so the values stay as read from the frame. The byte arrays
 * are fresh copies, but data itself is the caller's array. PingResponseData is the only member the
 * constructor leaves untouched.
 */
using System;
using System.Runtime.Serialization;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    public class MultiloggerReadCurrentDevStatesResponseData : MultiloggerResponseData
    {
        #region DataMembers
        [DataMember]
        public byte[] data { get; private set; }

        [DataMember]
        public Int32 SerialNumber { get; private set; }

        [DataMember]
        public Byte NConf { get; private set; }

        [DataMember]
        public Byte SetupAct { get; private set; }

        [DataMember]
        public byte[] AState { get; private set; }

        [DataMember]
        public byte[] Alarm1 { get; private set; }

        [DataMember]
        public byte[] Alarm2 { get; private set; }

        [DataMember]
        public Byte RamOccP { get; private set; }

        [DataMember]
        public Byte TimeZone { get; private set; }

        [DataMember]
        public byte[] ATime { get; private set; }

        [DataMember]
        public byte[] IntTemp { get; private set; }

        [DataMember]
        public Byte Aux0 { get; private set; }

        [DataMember]
        public Byte Aux1 { get; private set; }

        [DataMember]
        public Byte BattProc { get; private set; }

        [DataMember]
        public Byte Reserve { get; private set; }

        /// <summary>
        /// Not filled by the constructor and publicly settable, so it stays null until a caller
        /// assigns it.
        /// </summary>
        [DataMember]
        public MultiloggerPingResponseData PingResponseData { get; set; }
        #endregion

        #region CTOR
        public MultiloggerReadCurrentDevStatesResponseData(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }

            // Only an exact length is accepted; a frame of 25 or 27 bytes throws instead of being
            // padded or cut.
            if (data.Length != 26)
            {
                throw new ArgumentOutOfRangeException();
            }

            // The caller's array is stored by reference, so later changes to it show in data but
            // not in the parsed fields below.
            this.data = data;

            // Linka 1
            SerialNumber = Numerics.BcdSnToInt(data, 0);
            // The serial number is read from offset 0, and NConf starts at byte 4, so bytes 0 to 3
            // are left to it.
            NConf = data[4];
            SetupAct = data[5];
        
            // Linka 2
            AState = new byte[2];
            Array.Copy(data, 6, AState, 0, 2);
        
            // Linka 3
            Alarm1 = new byte[2];
            Array.Copy(data, 8, Alarm1, 0, 2);

            // Linka 4
            Alarm2 = new byte[2];
            Array.Copy(data, 10, Alarm2, 0, 2);
        
            // Linka 5
            RamOccP = (byte)(data[12] & 127);
            // The mask drops the top bit of byte 12, giving 0 to 127, and the clamp caps that at
            // 100; e.g. 0xFF gives 127 and then 100, while 0x85 gives 5.
            if (RamOccP > 100)
            {
                RamOccP = 100;
            }
            TimeZone = data[13];

            // Linka 6
            ATime = new byte[4];
            // Bytes 14 to 17 are kept raw here; no time decoding is done in this type.
            Array.Copy(data, 14, ATime, 0, 4);
            
            // Linka 7
            IntTemp = new byte[4];
            Array.Copy(data, 18, IntTemp, 0, 4);

            // Linka 8
            Aux0 = data[22];
            Aux1 = data[23];
            BattProc = data[24];
            Reserve = data[25];
        }
        #endregion
    }
}
