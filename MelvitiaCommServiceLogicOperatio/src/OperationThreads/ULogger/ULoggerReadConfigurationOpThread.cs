/*
 * Reads chosen areas of ULogger memory with command 19 and assembles a ULoggerReadConfResponseData
 * from them. Body runs after the base start of communication and passes this instance's command
 * factories, a keep-alive that never stops, and the full 0..1 progress range. ReadConfigration
 * first plans a list of blocks from the request's flags, then splits each block into reads of at
 * most 16 pages and copies each reply's data to the matching offset of its buffer. The
 * configuration number comes from the last start-comm ping, so that ping must have run first.
 */
using System;
using System.Collections.Generic;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    /// <summary>
    /// Reads the ULogger configuration with memory reads (command 19, up to 16 pages of 256 bytes
    /// each). The addresses are this service's choice, and the device stand-in's: the configuration
    /// (66048 bytes) at 0x8E1C0000, its Standard section the first 512 bytes and its ChannelsSetup
    /// section the rest; the device info (512 bytes) at 0x8E1B0000; the RTC in the first 8 bytes of
    /// the page at 0x82000000.
    /// </summary>
    public class ULoggerReadConfigurationOpThread : ULoggerOpThread
    {
        public const uint ConfAddress = 0x8E1C0000;
        public const int ConfLength = 66048;
        public const int StandardSectionLength = 512;
        public const uint DeviceInfoAddress = 0x8E1B0000;
        public const int DeviceInfoLength = 512;
        public const uint RtcAddress = 0x82000000;
        /// <summary>
        /// One read asks for at most 16 × 256 = 4096 bytes.
        /// </summary>
        private const int PageSize = 256;
        private const int MaxPagesPerRead = 16;

        public ULoggerReadConfigurationOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// Start has already checked the type and rejected null, so this cast holds inside Body.
        /// </summary>
        private ULoggerReadConfRequestData RequestData => (ULoggerReadConfRequestData)requestData;

        protected override Type GetOpRequestDataType() { return typeof(ULoggerReadConfRequestData); }

        protected override void Body()
        {
            // setOpToDone is true, so a failed read marks the operation done at once.
            if (ReadConfigration(GetLastStartCommResponseData, RequestData, GetTerminated, WaitUntilCmdDoneWithSetErrorToOperation,
                CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                CreateStartCommCmd, CreateTightlyCoupledHandlerOnlyCmd, () => false, SetOpProgressRatio, new ProgressBounds(),
                true, out ULoggerReadConfResponseData responseData))
            {
                // The delegate has already set the failure, or the operation was terminated. Run's
                // finally sets IsDone.
                return;
            }

            SetOpSuccDone(responseData);
        }

        protected override string GetThreadName()
        {
            return "ULoggerReadConfigurationOpThread";
        }

        /// <summary>
        /// Reads the sections of SectionsMask into a configuration image (the rest stays zero), then
        /// the device info and the RTC when the request asks for them; progress goes within
        /// progressBounds and refreshKeepAlive runs between the blocks. True = failed or stopped.
        /// </summary>
        public static bool ReadConfigration(Func<ULoggerPingResponseData> getLastStartCommResponseData, ULoggerReadConfRequestData requestData,
            Func<bool> getTerminated, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd2,
            CreateStartCommCmdDelegate createStartCommCmd, CreateTightlyCoupledHandlerOnlyCmdDelegate createTightlyCoupledHandlerOnlyCmd,
            Func<bool> refreshKeepAlive, Action<double> setOpProgressRatio, ProgressBounds progressBounds,
            bool setOpToDone, out ULoggerReadConfResponseData responseData)
        {
            // Stays null on every early return.
            responseData = null;
            // New arrays are zero-filled, so a section that is not requested stays zero in the
            // image.
            byte[] conf = new byte[ConfLength];
            byte[] deviceInfo = new byte[DeviceInfoLength];
            byte[] rtcPage = new byte[PageSize];

            var blocks = new List<(uint Address, byte[] Target, int Offset, int Length)>();
            if ((requestData.SectionsMask & MemSectionsEnum.Standard) != 0)
            {
                blocks.Add((ConfAddress, conf, 0, StandardSectionLength));
            }
            if ((requestData.SectionsMask & MemSectionsEnum.ChannelsSetup) != 0)
            {
                // ChannelsSetup: 66048 − 512 = 65536 bytes from 0x8E1C0200, stored in conf from
                // offset 512.
                blocks.Add((ConfAddress + StandardSectionLength, conf, StandardSectionLength, ConfLength - StandardSectionLength));
            }
            if (requestData.ReadDeviceInfoData)
            {
                blocks.Add((DeviceInfoAddress, deviceInfo, 0, DeviceInfoLength));
            }
            if (requestData.ReadFromRtcRequested)
            {
                // The whole 256-byte page is read; only its first 8 bytes are used below.
                blocks.Add((RtcAddress, rtcPage, 0, PageSize));
            }

            int totalPages = 0, pagesDone = 0;
            // Every length is a multiple of 256. With all flags set: 2 + 256 + 2 + 1 = 261 pages.
            // With no blocks, the loop never runs, so there is no division by zero.
            blocks.ForEach(b => totalPages += b.Length / PageSize);

            foreach (var block in blocks)
            {
                for (int pos = 0; pos < block.Length; pos += MaxPagesPerRead * PageSize)
                {
                    if (getTerminated())
                    {
                        return true;
                    }

                    // Example: ChannelsSetup takes 16 reads of 16 pages, and Standard takes one
                    // read of 2 pages.
                    int pages = Math.Min(MaxPagesPerRead, (block.Length - pos) / PageSize);
                    // Example: the second ChannelsSetup read is at 0x8E1C0200 + 0x1000 =
                    // 0x8E1C1200.
                    uint address = block.Address + (uint)pos;
                    // The sub-address is the address in big-endian order, and the data is one byte
                    // with the page count. The reply must carry the same code and sub-address,
                    // with pages × 256 data bytes.
                    var cmd = createCmd(19, new[] { (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)address },
                        new[] { (byte)pages }, pages * PageSize);
                    if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                    {
                        return true;
                    }

                    Array.Copy(((BeltevoProtocolResponse)cmd.Response).Packet.Data, 0, block.Target, block.Offset + pos, pages * PageSize);
                    pagesDone += pages;
                    // Example: after the Standard read with 261 pages in total, progress is
                    // Map(2/261).
                    setOpProgressRatio(progressBounds.Map((double)pagesDone / totalPages));

                    // A true keep-alive stops the read and leaves no responseData. The operation
                    // state is not set here.
                    if (refreshKeepAlive())
                    {
                        return true;
                    }
                }
            }

            // The whole image is passed, including the zeros of unread sections.
            responseData = new ULoggerReadConfResponseData(getLastStartCommResponseData().NConf, conf);
            if (requestData.ReadDeviceInfoData)
            {
                responseData.JoinDeviceInfoData(deviceInfo);
            }
            if (requestData.ReadFromRtcRequested)
            {
                byte[] rtc = new byte[8];
                Array.Copy(rtcPage, rtc, 8);
                responseData.ReadFromRtcResponseData = new ULoggerReadFromRtcResponseData(rtc);
            }

            return false;
        }
    }
}
