// Namespaces that the protocol files import and that hold nothing yet.
namespace Melvitia.CommunicationLibrary.Protocols.RegisterReadWriteProtocol
{
}

namespace Melvitia.CommunicationLibraryCommon.Protocols.C16Protocol.Commands
{
}
