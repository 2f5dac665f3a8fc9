/*
 * Service name, display text and source strings. The values repeat StrConst's FixCommSvc constants
 * instead of referencing them, so editing one set leaves the other unchanged. Each SRC value is
 * the base text plus a part suffix, joined at compile time.
 */
namespace Melvitia.CommService.Common.Service
{
    public static class Consts
    {
        public const string COMM_SVC_NAME = "MeasDevsDataLogsCommSvc";

        public const string COMM_SVC_DISPLAY_NAME = "Communication Service for measuring devices and dataloggers";

        public const string COMM_SVC_DESCRIPTION = "Communication Service for measuring devices and dataloggers";

        public const string LOG = "Communication Service for measuring devices and dataloggers";

        public const string COMMSERVICE_SRC = "Communication Service for measuring devices and dataloggers" + " - Service";

        public const string COMMSERVICE_OPERATIONS_SRC = "Communication Service for measuring devices and dataloggers" + " - Operations";

        public const string COMMSERVICE_COMMUNICATION_SRC = "Communication Service for measuring devices and dataloggers" + " - Communication";
    }
}
