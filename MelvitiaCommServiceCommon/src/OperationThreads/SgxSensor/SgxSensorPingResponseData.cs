/*
 * Parses the fixed-size ping reply of an SgxSensor into serializable fields and turns them back
 * into readable text. The constructor checks the array, keeps a reference to it as data, and then
 * reads each field at its fixed offset. NB and FW are copied into new arrays, so they do not
 * change if the caller later edits the original array. ToString reads only the parsed properties,
 * so it works the same on a deserialized instance, because every one of those properties is a data
 * member.
 */
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using System.Runtime.Serialization;
using System.Text;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.Exceptions.DevComm;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;
using System;
using IntID_32 = System.UInt32;


namespace Melvitia.CommService.Common.OperationThreads.SgxSensor
{
    /// <summary>
    /// slouží k popisu/komunikaci odpovědi na požadavek ping čidla SgxSensor
    /// </summary>

    #region class SgxSensorPingResponseData

    [DataContract]
    public class SgxSensorPingResponseData : SgxSensorResponseData, IPingResponseData
    {

        #region DataMembers

        /// <summary>
        /// Holds the caller's own array and not a copy, so changes the caller makes to it show up
        /// here.
        /// </summary>
        [DataMember]
        public byte[] data { get; private set; }
        [DataMember]
        public byte Scom { get; private set; }
        /// <summary>
        /// Filled from the single byte at offset 1, so its values stay in the range 0..255.
        /// </summary>
        [DataMember]
        public ushort Kind { get; private set; }
        [DataMember]
        public int SerialNumber { get; private set; }

        /// <summary>
        /// Always returns an empty string. It has no DataMember, so it is not serialized.
        /// </summary>
        public string DeviceDescription
        {
            get { return ""; }
        }

        [DataMember]
        public byte[] NB { get; private set; }
        [DataMember]
        public byte[] FW { get; private set; }
        [DataMember]
        public byte NConf { get; private set; }
        [DataMember]
        public byte BattP { get; private set; }



        #endregion

        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <exception cref="ArgumentNullException">pokud je některý z parametrů null</exception>
        public SgxSensorPingResponseData(byte[] data)
        {
            // The exception is thrown without a parameter name.
            if (null == data)
            {
                throw new ArgumentNullException();
            }

            // The ping reply must be exactly 18 bytes: Scom 0, Kind 1, BCD serial from 2, NB
            // 6..13, FW 14..15, NConf 16, BattP 17.
            if (18 != data.Length)
            {
                // Any length other than 18 is rejected before any offset is read, so the reads
                // below cannot run past the end of the array.
                throw new ArgumentOutOfRangeException();
            }

            this.data = data;

            this.Scom = data[0];
            this.Kind = data[1];
            // Decoded by Numerics.BcdSnToInt, starting at offset 2.
            this.SerialNumber = Melvitia.Utils.ConvertUtils.Numerics.BcdSnToInt(data, 2);
            this.NB = new byte[8];
            // Copies bytes 6..13 into their own array.
            Array.Copy(data, 6, this.NB, 0, 8);
            this.FW = new byte[2];
            Array.Copy(data, 14, this.FW, 0,2);
            this.NConf = data[16];
            this.BattP = data[17];


            
        }
        #endregion

        #region ToString
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Prints Scom as eight binary digits with leading zeros, for example 5 becomes
            // bin00000101.
            sb.AppendLine(String.Format("SCOM: bin{0}", Convert.ToString(this.Scom, 2).PadLeft(8, '0')));
            sb.AppendLine(String.Format("Kind: 0x{0}", this.Kind.ToString("X2")));
            sb.AppendLine(String.Format("SerialNumber: {0}", this.SerialNumber));
            sb.AppendLine(String.Format("NB: {0}", Melvitia.StringUtils.StringHelper.DataToNiceString(this.NB)));
            // Prints FW as high nibble.low nibble.second byte, all in decimal. For example, FW =
            // {0x12, 0x05} gives 1.2.5.
            sb.AppendLine(String.Format("FW: {0}.{1}.{2}",this.FW[0] / 0x10, this.FW[0] % 0x10,this.FW[1]));                                       
            sb.AppendLine(String.Format("NConf: 0x{0}", this.NConf.ToString("X2")));
            sb.AppendLine(String.Format("Kind: 0x{0}", this.Kind.ToString("X2")));
            // Prints BattP as the raw byte, with no masking or clamping.
            sb.AppendLine(String.Format("BattP: {0}", BattP));

            return sb.ToString();
        }
        #endregion
    }
    #endregion


}
