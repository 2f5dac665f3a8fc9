/*
 * Carries a 512-byte configuration image read from an SgxSensor, together with its configuration
 * number NConf. The constructor rejects a null array and any other length, then stores the array
 * reference as it is. The RtcBasic member of IReadConfResponseData always throws
 * NotSupportedException. Code that handles IReadConfResponseData generically must not read it for
 * this sensor.
 */
using System;
using System.Runtime.Serialization;
using Melvitia.Types;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Common.OperationThreads.SgxSensor
{
    /// <summary>
    /// slouží k popisu/komunikaci odpovědi na požadavek SgxSensor čtení konfigurace
    /// </summary>

    #region class SgxSensorReadConfResponseData

    [DataContract]
    public class SgxSensorReadConfResponseData : SgxSensorResponseData, IReadConfResponseData
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <exception cref="ArgumentNullException">pokud je některý z parametrů null</exception>
        /// <exception cref="ArgumentOutOfRangeException">pokud mají data nesprávnou délku</exception>
        public SgxSensorReadConfResponseData(byte nConf, byte[] data)
        {
            if (null == data)
            {
                throw new ArgumentNullException("data");
            }

            // The required 512 matches the length that SgxSensorWriteConfRequestData.Verify
            // requires, so this image has the size that a write request accepts.
            if (data.Length != 512)
            {
                throw new ArgumentOutOfRangeException("data");
            }

            // The array is stored by reference and not copied.
            this.ConfData = data;
            this.NConf = nConf;
        }


        #endregion

        #region DataMembers

        [DataMember]
        public byte NConf { get; private set; }
        [DataMember]
        public byte[] ConfData { get; private set; }


        #region IReadConfResponseData

        /// <summary>
        /// No RTC data is available for this response type. Any read of this property throws.
        /// </summary>
        public IRtcBasic RtcBasic
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        #endregion



    }
    #endregion


}
