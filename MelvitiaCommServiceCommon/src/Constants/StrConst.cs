using System;

namespace Melvitia.CommService.Common.Constants
{
    /// <summary>
    /// String constants.
    /// </summary>
    public static class StrConst
    {
        #region String constants dedicated for Service side

        /// <summary>
        /// Fix exception message if data length is not OK.
        /// </summary>
        public const string FixExceptionDataLength = "data";

        /// <summary>
        /// Fix exception message if data is null.
        /// </summary>
        public const string FixExceptionDataNull = "data";

        /// <summary>
        /// Fix exception message if length of PagesMask is not correct.
        /// </summary>
        public const string FixExceptionInvalidLengthOfPagesMask = "Invalid length of PagesMask";

        /// <summary>
        /// Fix exception message if length of ClearMinMaxChannelsMask is not correct.
        /// </summary>
        public const string FixExceptionClearMinMaxChannelsMask = "ClearMinMaxChannelsMask";

        /// <summary>
        /// Fix exception message if length of ClearMinMaxChannelsMask is not correct.
        /// </summary>
        public const string FixExceptionClearMinMaxChannelsMaskLength = "ClearMinMaxChannelsMask.Length";

        /// <summary>
        /// Fixl exception message - parameter name in ArgumentException
        /// when Erase operation request object contain bit on 0x301E bit is 6 = 1 (EraseAreaDT and ResetEraseRegDT commands must not be used)
        /// </summary>
        public const string FixExceptionPin = "Pin";

        /// <summary>
        /// Fix exception message if DeviceInfo data length is not OK.
        /// </summary>
        public const string FixExceptionDeviceInfoDataLength = "deviceInfoData";

        /// <summary>
        /// Fix exception message if DeviceInfo data is null.
        /// </summary>
        public const string FixExceptionDeviceInfoDataNull = "deviceInfoData";

        /// <summary>
        /// Fix exception message if reaad config data were null.
        /// </summary>
        public const string FixExceptionReadConfDataNull = "readConfData";

        /// <summary>
        /// Fix exception message if flash data contains invalid data.
        /// </summary>
        public const string FixExceptionConfDataLength = "Invalid length of FlashData.";
        
        /// <summary>
        ///Fix exception message if flash data contains invalid data. 
        ///Byl by to problem, ve chvili kdy se zapise datum,od kterého se začne logovat, měřit
        ///ale zapomene se smazat data v pameti, tak by se mereni vrátilo k tomuto casu a neustale se prepisovalo
        /// </summary>
        public const string FixExceptionSetTimeWithoutErase = "It is forbidden to set new time in device without deleting data memory.";

        /// <summary>
        /// Fix exception message if WriteToRTCData is null and WriteToRTCData = ture
        /// </summary>
        public const string FixExceptionWriteToRtcDataNull = "Flag WriteToRtc enabled, but WriteToRtcData is null.";

        /// <summary>
        /// Description of communication service.
        /// </summary>
        public const string FixCommSvcDescription = "Communication Service for measuring devices and dataloggers";

        /// <summary>
        /// Display name of communication service.
        /// </summary>
        public const string FixCommSvcDisplayName = "Communication Service for measuring devices and dataloggers";

        /// <summary>
        /// Name of communication service.
        /// </summary>
        public const string FixCommSvcName = "MeasDevsDataLogsCommSvc";

        /// <summary>
        /// Suffix of communication part source.
        /// </summary>
        public const string FixCommSvcPartCommunication = " - Communication";

        /// <summary>
        /// Suffix of operations part source.
        /// </summary>
        public const string FixCommSvcPartOperations = " - Operations";

        /// <summary>
        /// Suffix of service part source.
        /// </summary>
        public const string FixCommSvcPartService = " - Service";

        /// <summary>
        /// Fix exception message if binding is null.
        /// </summary>
        public const string FixExceptionBindingNull = "binding";

        /// <summary>
        /// Fix exception message if service endpoint URI is empty.
        /// </summary>
        public const string FixExceptionSvcEndPointUriEmpty = "serviceEndpointUri not entered";

        /// <summary>
        /// Fix exception message if service endpoint URI is null.
        /// </summary>
        public const string FixExceptionSvcEndPointUriNull = "serviceEndpointUri";
        
        #endregion  

    }
}
