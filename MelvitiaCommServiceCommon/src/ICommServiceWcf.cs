using System;
using System.Collections.Generic;
using System.ServiceModel;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.Common;
using Melvitia.Exceptions.DevComm;
using Melvitia.Exceptions.Operation;
using Melvitia.XPortInterfaceDataTypes;

namespace Melvitia.CommService.Common
{
    /// <summary>
    /// Interface for CommService on server side.
    /// </summary>
    [ServiceContract]
    public interface ICommServiceWcf
    {
        /// <summary>
        /// For all hardware serial ports in computer
        /// it tries to open and close it, and then
        /// returns list of opened ports.
        /// Does not hang the program.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        string[] GetSerialPort();

        /// <summary>
        /// Returns the USB devices that can be found, as DeviceIdent entries.
        /// </summary>
        [OperationContract]
        List<DeviceIdent> GetUSBDevices();

        /// <summary>
        /// Starts operation over communication device.
        /// </summary>
        /// <param name="dev">Specifies communication device and device type.</param>
        /// <param name="opType">Operation kind.</param>
        /// <param name="requestData">Request data.</param>
        /// <param name="clientTimeoutSec">Timeout for client.</param>
        /// <returns>Communication ticket.</returns>
        [OperationContract]
        [FaultContract(typeof(OperationExcDetail))]
        [FaultContract(typeof(CommServiceFaultDetail))]
        uint StartOp(DeviceIdent dev, OpType opType, OpRequestData requestData, uint clientTimeoutSec);

        /// <summary>
        /// Starts operation over communication device.
        /// </summary>
        /// <param name="dev">Specifies communication device and device type.</param>
        /// <param name="opType">Operation kind.</param>
        /// <param name="requestData">Request data.</param>
        /// <param name="clientTimeoutSec">Timeout for client.</param>
        /// <param name="ticket">Tiket (out)</param>
        /// <param name="opResponseData">Only if the operation is finished in response to OperationRouter else null</param>
        /// <returns>true - operation is done / false - operation is not done</returns>
        [OperationContract]
        [FaultContract(typeof(OperationExcDetail))]
        [FaultContract(typeof(CommServiceFaultDetail))]
        bool StartOpForMultiClientOps(
            DeviceIdent dev, 
            OpType opType, 
            OpRequestData requestData, 
            uint clientTimeoutSec, 
            out uint ticket, 
            out OpResponseData opResponseData);

        /// <summary>
        /// Tell whether communication operation on commservice is over.
        /// </summary>
        /// <param name="ticket">Communication ticket.</param>
        /// <param name="progressPercent">Operation progress [%].</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(OperationExcDetail))]
        [FaultContract(typeof(CommServiceFaultDetail))]
        bool IsOpDone(uint ticket, out double progressPercent);

        /// <summary>
        /// Gets result from operation.
        /// </summary>
        /// <param name="ticket">Communication ticket.</param>
        /// <returns>Operation result.</returns>
        [OperationContract]
        [FaultContract(typeof(OperationExcDetail))]
        [FaultContract(typeof(DevCommExcDetail))]
        [FaultContract(typeof(CommServiceFaultDetail))]
        OpResponseData GetOpResult(uint ticket);

        /// <summary>
        /// Cancel (possibly) running operation.
        /// </summary>
        /// <param name="ticket">Communication ticket.</param>
        [OperationContract]
        [FaultContract(typeof(OperationExcDetail))]
        [FaultContract(typeof(CommServiceFaultDetail))]
        void CancelOp(uint ticket);

        /// <summary>
        /// returns datetime from CommService (server)
        /// for correct processing of read / write operations
        /// </summary>
        /// <returns>actual date and time  on service</returns>
        [OperationContract]
        DateTime Now();

        /// <summary>
        /// Returns a text dump of the service operation table for diagnostics.
        /// </summary>
        [OperationContract]
        string GetOpTableDebugString();
    }
}
