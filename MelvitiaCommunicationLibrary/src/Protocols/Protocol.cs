using System;
using System.IO;
using System.Linq;
using System.Threading;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommunicationLibrary.Protocols
{
    /// <summary>
    /// Base of every device protocol: one request/response exchange over a physical link, with
    /// the repeats that the response allows.
    /// </summary>
    public abstract class Protocol
    {
        protected Communication comm;
        protected PacketBuilder packetBuilder;

        protected Protocol(Communication communication, ProtocolConfigration configuration)
        {
            if (communication == null)
            {
                throw new ArgumentNullException("communication");
            }

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (configuration.GetType() != GetProtocolConfigurationType())
            {
                throw new ArgumentException("Configuration is of illegal type");
            }

            comm = communication;
            Configuration = configuration;
        }

        public ProtocolConfigration Configuration { get; private set; }

        protected abstract Type GetProtocolConfigurationType();
        protected abstract void InternalSend(Request request);
        protected abstract void InternalReceive(Response response);

        /// <summary>
        /// Passes what the receive needs from the sent request on to the response.
        /// </summary>
        public abstract void AfterSendHandler(Request request, Response response);

        /// <summary>
        /// Throws a DevCommException when the reply is not the one the request expects.
        /// </summary>
        public virtual void CheckIfResponseExpected(Response response)
        {
        }

        /// <summary>
        /// Throws a DevCommException when the reply is the device's error reply.
        /// </summary>
        public virtual void CheckDeviceResponsedError(Response response)
        {
        }

        public virtual bool CanRepeatAfterDeviceRespondedError(Response response, DevCommException ex)
        {
            return response.RepeatAttemptIfErrorResponseDetected &&
                (response.ErrorResponseRepeatForResponseCodes == null ||
                 !response.ErrorResponseRepeatForResponseCodes.Any() ||
                 response.ErrorResponseRepeatForResponseCodes.Contains(ex.DeviceErrorResponseCode));
        }

        /// <summary>
        /// Sends the request and receives its reply into response, up to Configuration.MaxAttempts
        /// times: a failed or unexpected reply is repeated when RepeatAttemptIfUnexpectedResponseDetected
        /// is set, a device error reply when CanRepeatAfterDeviceRespondedError allows it. The last
        /// failure is thrown, leaving the parsed reply in response.
        /// </summary>
        public void Send(Request request, Response response)
        {
            for (int attempt = 1; ; attempt++)
            {
                bool lastAttempt = attempt >= Configuration.MaxAttempts;

                try
                {
                    InternalSend(request);
                    AfterSendHandler(request, response);
                    InternalReceive(response);
                    CheckIfResponseExpected(response);
                }
                catch (DevCommException) when (!lastAttempt && response.RepeatAttemptIfUnexpectedResponseDetected)
                {
                    continue;
                }

                try
                {
                    CheckDeviceResponsedError(response);
                    return;
                }
                catch (DevCommException ex) when (!lastAttempt && CanRepeatAfterDeviceRespondedError(response, ex))
                {
                }
            }
        }

        /// <summary>
        /// Next received byte: from mem, the read-ahead buffer of the caller, else read from the link
        /// into mem. Throws timeoutError when no byte comes within timeout ms.
        /// </summary>
        protected byte ReadByte(MemoryStream mem, int timeout, DevCommErrorEnum timeoutError)
        {
            if (mem.Position < mem.Length)
            {
                return (byte)mem.ReadByte();
            }

            int start = Environment.TickCount;
            byte[] buffer = new byte[Math.Max(1, comm.ReadBufferSize)];

            while (true)
            {
                int count = comm.Read(buffer, 0, buffer.Length);

                if (count > 0)
                {
                    long position = mem.Position;
                    mem.Write(buffer, 0, count);
                    mem.Position = position;
                    return (byte)mem.ReadByte();
                }

                if (Communication.GetElapsedTime(Environment.TickCount, start) >= timeout)
                {
                    throw DevCommException.Create(timeoutError);
                }

                Thread.Sleep(1);
            }
        }
    }
}
