/*
 * Request to write a ULogger configuration. Its flags can also ask for the measured data to be
 * read or deleted and for the RTC to be set. Verify runs the inherited checks and then enforces
 * these rules in order: ConfData must be present and exactly 66048 bytes long; an RTC write needs
 * WriteToRtcData; and an RTC write is allowed only when deletion of measured data is also
 * requested. Because of that order, a request with the RTC flag set, no RTC data and no deletion
 * fails with ArgumentException first.
 */
using System;
using System.Runtime.Serialization;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci požadavku zápisu konfigurace ULogger
    /// </summary>

    #region class ULoggerWriteConfRequestData

    [DataContract]
    public class ULoggerWriteConfRequestData : OpChainSuccessorRequestData
    {
        #region DataMembers

        [DataMember]
        public bool ReadMeasuredDataRequested { get; set; }
        [DataMember]
        public bool DeleteMeasuredDataRequested { get; set; }       
        [DataMember]
        public byte[] ConfData { get; set; }       
        /// <summary>
        /// Stored and serialized as given. Verify does not check it.
        /// </summary>
        [DataMember]
        public MemSectionsEnum SectionsMask { get; set; }
        [DataMember]
        public bool WriteToRTCRequested { get; set; }
        /// <summary>
        /// Required only when WriteToRTCRequested is true. Otherwise it is not checked.
        /// </summary>
        [DataMember]
        public ULoggerWriteToRtcRequestData WriteToRtcData { get; set; }

        #endregion
        #region Methods

        public override void Verify()
        {
            base.Verify();

            if (this.ConfData == null)
            {
                throw new ArgumentNullException("ConfData");
            }

            // ConfData must be exactly 66048 bytes.
            if (this.ConfData.Length != 66048)
            {
                // The message is passed as the parameter name argument of
                // ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException("Invalid length of ConfData.");
            }

            //Kontrola, zda pokud se pindůvat zapsat čas do RTC, že jsou data i k tomu připravena.
            if (this.WriteToRTCRequested == true && this.WriteToRtcData == null)
            {
                throw new ArgumentException("Flag WriteToRtc enabled, but WriteToRtcData is null.");
            }

            // Setting the time without deleting data memory is rejected with
            // InvalidOperationException.
            if (this.WriteToRTCRequested == true && this.DeleteMeasuredDataRequested == false)
            {
                throw new InvalidOperationException("It is forbidden to set new time in device without deleting data memory.");
            }
        }
        #endregion
    }
    #endregion


}
