namespace Melvitia.CommunicationLibrary.Configurations
{
    /// <summary>
    /// Base of the protocol configurations; all times are in milliseconds. The defaults are this
    /// service's choice: nothing in the protocols pins them.
    /// </summary>
    public abstract class ProtocolConfigration
    {
        /// <summary>
        /// How often Protocol.Send tries one exchange when the response allows repeats.
        /// </summary>
        public int MaxAttempts { get; set; } = 3;
    }

    public class BeltevoProtocolWithPNConfiguration : ProtocolConfigration
    {
        public int TimeoutFrameDetect { get; set; } = 1000;
        public int TimeoutCharToChar { get; set; } = 200;
        public int FrameDetectMaxIllegalChars { get; set; } = 300;
        public int NumOfIgnoredUnexpectedResponses { get; set; } = 3;
    }

    /// <summary>
    /// Reply timeouts of a protocol that reads its reply byte by byte.
    /// </summary>
    public abstract class CharToCharProtocolConfiguration : ProtocolConfigration
    {
        public int FirstCharToCharTimeout { get; set; } = 1000;
        public int ChartToCharTimeout { get; set; } = 200;
    }

    /// <summary>
    /// The erase command gets a second reply after the erase, with its own timeouts.
    /// </summary>
    public abstract class EraseDataMemProtocolConfiguration : CharToCharProtocolConfiguration
    {
        public int EraseDataMem2ndResponseFirstCharToCharTimeout { get; set; } = 30000;
        public int EraseDataMem2ndResponseChartToCharTimeout { get; set; } = 200;
    }

    public class CommeterProtocolConfiguration : EraseDataMemProtocolConfiguration
    {
    }

    public class RSLoggerProtocolConfiguration : EraseDataMemProtocolConfiguration
    {
    }

    public class FlashMonitorProtocolConfiguration : CharToCharProtocolConfiguration
    {
    }

    public class MspBootloaderProtocolConfiguration : CharToCharProtocolConfiguration
    {
    }

    public class XPortFlashProtocolConfiguration : CharToCharProtocolConfiguration
    {
    }

    /// <summary>
    /// Time limits of the physical links, in milliseconds.
    /// </summary>
    public class PhysicalLayerTimeouts
    {
        public int OpenCommMaxAttempts { get; set; } = 3;
        public int OpenCommWaitBeforeNextAttempt { get; set; } = 100;
        public int WaitBeforeClose { get; set; } = 0;
        public int ConnectTimeout { get; set; } = 2000;
    }
}
