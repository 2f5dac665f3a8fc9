/*
 * Describes one bootloader exchange: the exact bytes to send, an optional prefix the reply must
 * begin with, and the total reply length. MspBootloaderProtocol.AfterSendHandler copies the last
 * two onto the response.
 */
using System;
using System.Text;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol
{
    /// <summary>
    /// Represents request object of MspBootloaderProtocol
    /// </summary>
    public class MspBootloaderProtocolRequest : Request
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MspBootloaderProtocolRequest"/> class.
        /// </summary>
        public MspBootloaderProtocolRequest(byte[] sendData, byte[] expectedReceiveDataPrefix, int expectedReceiveDataLength)
        {
            // SendData is stored as the given array, without a copy.
            this.Packet = new MspBootloaderRequestPacket() { SendData = sendData };
            this.ExpectedReceiveDataPrefix = expectedReceiveDataPrefix;
            this.ExpectedReceiveDataLength = expectedReceiveDataLength;
        }

        /// <summary>
        /// Gets request packet
        /// </summary>
        public MspBootloaderRequestPacket Packet { get; private set; }

        /// <summary>
        /// Null means the reply bytes are not compared.
        /// </summary>
        public byte[] ExpectedReceiveDataPrefix { get; set; }
        /// <summary>
        /// Counts every reply byte, prefix included; 0 means nothing is read.
        /// </summary>
        public int ExpectedReceiveDataLength { get; set; }

        public override string ToDebugString()
        {
            StringBuilder buffer = new StringBuilder("Packet:").AppendLine();
            // The expected length is not part of this text.
            buffer.AppendLine(string.Format("ExpectedReceiveData: {0}", ExpectedReceiveDataPrefix != null ? BitConverter.ToString(ExpectedReceiveDataPrefix) : "NULL"));
            this.Packet.ToDebugString().AppendWithIndent(buffer);

            return buffer.ToString();
        }
    }
}
