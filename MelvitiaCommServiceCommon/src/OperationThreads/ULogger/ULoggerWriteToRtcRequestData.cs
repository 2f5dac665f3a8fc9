/*
 * Request to write the ULogger RTC. It carries DtDevice and DtCommService, the same pair that
 * ULoggerReadFromRtcResponseData exposes. There is no Verify override here.
 * ULoggerWriteConfRequestData requires this object whenever its WriteToRTCRequested flag is set.
 */
using System;
using System.Runtime.Serialization;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci požadavku zapisu do RTC
    /// </summary>

    #region class ULoggerWriteToRtcRequestData


    [DataContract]
    public class ULoggerWriteToRtcRequestData : ULoggerRequestData
    {
        #region DataMemebers

        [DataMember]
        public DateTime DtDevice { get; set; }
        [DataMember]          
        public DateTime DtCommService { get; set; }

        #endregion
    }
    #endregion


}
