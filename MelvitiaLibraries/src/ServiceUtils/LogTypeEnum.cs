/*
 * Kinds of log entry; CommunicationLog.Append writes the name into each line.
 */
namespace Melvitia.ServiceUtils
{
    public enum LogTypeEnum
    {
        Info,
        Debug,
        Development,
    }
}
