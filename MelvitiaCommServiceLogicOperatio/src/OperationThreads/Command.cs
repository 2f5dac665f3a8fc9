using System;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;

namespace Melvitia.CommService.Logic.OperationThreads
{
    /// <summary>
    /// One request to a device and its response, or a tightly coupled handler that runs a sequence
    /// of exchanges while it holds the link. Creating a command neither runs nor queues it.
    /// </summary>
    public class Command
    {
        /// <summary>
        /// One exchange on the link of the device.
        /// </summary>
        public delegate void GeneralCommandDelegate(DeviceIdent deviceIdent, Request request, Response response);

        public delegate void TightlyCoupledHandlerDelegate(Command cmd, GeneralCommandDelegate generalCommand);

        public Command(DeviceIdent deviceIdent, Request request, Response response)
        {
            DeviceIdent = deviceIdent;
            Request = request;
            Response = response;
        }

        public DeviceIdent DeviceIdent { get; private set; }
        public Request Request { get; private set; }

        /// <summary>
        /// Keeps the parsed reply also when the exchange failed.
        /// </summary>
        public Response Response { get; private set; }

        public TightlyCoupledHandlerDelegate TightlyCoupledHandler { get; set; }

        public Exception CommException { get; private set; }

        /// <summary>
        /// No error was set.
        /// </summary>
        public bool SuccDone
        {
            get { return CommException == null; }
        }

        public void SetError(Exception ex)
        {
            CommException = ex;
        }
    }
}
