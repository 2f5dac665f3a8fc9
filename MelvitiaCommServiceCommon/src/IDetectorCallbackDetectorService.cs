/*
 * A WCF duplex pair for device detection. A client calls IDetectorService, and the service sends
 * plug, unplug and Ethernet search events back through the IDetectorCallback contract named in
 * CallbackContract.
 */
using System.Collections.Generic;
using System.ServiceModel;

using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.XPortInterfaceDataTypes;


namespace Melvitia.CommService.Common
{
    /// <summary>
    /// Service for receiving notifications about detection of devices.
    /// </summary>


    [ServiceContract]
    public interface IDetectorCallback
    {
        /// <summary>
        /// One-way calls return without waiting for the client, so the service gets no reply or
        /// fault from these notifications.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DevicePlugged(DeviceIdent deviceIdent);

        [OperationContract(IsOneWay = true)]
        void DeviceUnplugged(DeviceIdent deviceIdent);

        [OperationContract(IsOneWay = true)]
        void EthernetSearchResult(List<XPortInterfaceItem> deviceIdentList, bool isLastResult);
    }


    /// <summary>
    /// Service for receiving notifications about detection of devices.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IDetectorCallback))]
    public interface IDetectorService
    {
        [OperationContract]
        void Subscribe();

        [OperationContract]
        void Unsubscribe();

        [OperationContract]
        void StartFindEthernetDevice(bool atOnce);

        [OperationContract]
        bool GetDeviceBySN(int serialNumber, out Command0x4EItem deviceItem);        

    }
}
