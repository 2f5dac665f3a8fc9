using System;
using System.Linq;
using System.Runtime.Serialization;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci požadavku přečtení úseku paměti ULogger
    /// </summary>

    #region ULoggerServiceReadRequestData

    [DataContract]
    public class ULoggerServiceReadRequestData : ULoggerRequestData
    {
        /// <summary>
        /// Adresa dat pro čtení
        /// </summary>
        [DataMember]
        public UInt32 Address { get; set; }

        /// <summary>
        /// Počet stran k načtení v rozmezí 0x01 až 0x10
        /// </summary>
        [DataMember]
        public Byte NumPages { get; set; }

        /// <summary>
        /// NumPages must be 1..16; Address is not checked here.
        /// </summary>
        public override void Verify()
        {
            if ((NumPages < 0x01) || (NumPages > 0x10)) {
                throw new ArgumentOutOfRangeException("NumPages", "NumPages must be from 0x01 to 0x10");
            }
        }
    }
    #endregion

}
