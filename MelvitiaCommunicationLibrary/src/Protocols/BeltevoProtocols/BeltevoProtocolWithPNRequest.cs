/*
 * Request whose constructor stores a numbered packet in the base packet field. Its PacketNumber
 * stays unset until the protocol's send path assigns one.
 */
using Melvitia.Utils.CalcUtils;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    public class BeltevoProtocolWithPNRequest : BeltevoProtocolRequest
    {
        public BeltevoProtocolWithPNRequest(byte sender, byte commandCode, byte[] subAddress, byte[] data)
        {
            packet = new BeltevoProtocolWithPNPacket(sender, commandCode, subAddress, data);
        }

        public override string ToDebugString()
        {
            return base.ToDebugString();
        }
    }
}
