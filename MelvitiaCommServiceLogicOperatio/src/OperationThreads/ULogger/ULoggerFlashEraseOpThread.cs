/*
 * Erases a selected flash region of a ULogger one 64 KiB sector at a time with command 23. The
 * request's part enum picks an inclusive start and end sector address. The loop sends one command
 * per sector, with the sector address as the big-endian sub-address and an empty payload. Progress
 * is reported from 0 to 1 as each sector completes. The first failed command ends Body without
 * setting success.
 */
using System;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using static Melvitia.CommService.Common.OperationThreads.ULogger.ULoggerFlashEraseRequestData;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    /// <summary>
    /// No access modifier, so this class is internal to its assembly.
    /// </summary>
    class ULoggerFlashEraseOpThread : ULoggerOpThread
    {
        public ULoggerFlashEraseOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        private ULoggerFlashEraseRequestData RequestData => requestData as ULoggerFlashEraseRequestData;

        protected override Type GetOpRequestDataType() { return typeof(ULoggerFlashEraseRequestData); }

        protected override void Body()
        {
            uint startSecAddress = 0;
            uint endSecAddress = 0;
            switch (RequestData.Switch)
            {
                // End addresses are inclusive sector starts: for Protocol and LoggerMemoryInfo,
                // start equals end, so exactly one sector is erased.
                case ULoggerFlashErasePartEnum.AllRecords:
                    startSecAddress = 0x8E000000;
                    endSecAddress = 0x8E1B0000;
                    break;
                case ULoggerFlashErasePartEnum.Config:
                    startSecAddress = 0x8E1C0000;
                    endSecAddress = 0x8E1D0000;
                    break;
                case ULoggerFlashErasePartEnum.Protocol:
                    startSecAddress = 0x8E1E0000;
                    endSecAddress = 0x8E1E0000;
                    break;
                case ULoggerFlashErasePartEnum.AvgConstant:
                    startSecAddress = 0x8E030000;
                    endSecAddress = 0x8E1A0000;
                    break;
                case ULoggerFlashErasePartEnum.LoggerMemoryInfo:
                    startSecAddress = 0x8E1B0000;
                    endSecAddress = 0x8E1B0000;
                    break;
                default: throw new InvalidOperationException("ULoggerFlashEraseOpThread.Body: unexpected RequestData.Switch value");
            }

            uint blockSize = 0x00010000;   // 64kb blocky
            // Inclusive count: for AllRecords, (0x8E1B0000 - 0x8E000000) / 0x10000 = 0x1B = 27,
            // plus 1 gives 28 sectors; for AvgConstant, 0x170000 / 0x10000 = 23, plus 1 gives 24.
            uint numberOfBlocks = 1 + (endSecAddress - startSecAddress) / blockSize;

            SetOpProgressRatio(0);
            for (int i = 0; i < numberOfBlocks; i++)
            {
                // i is promoted to uint, so the product stays unsigned; for AllRecords, i = 27
                // yields 0x8E1B0000, the end address.
                uint currentSecAddress = (uint)(startSecAddress + blockSize * i);
                // Splits the address most significant byte first, for example 0x8E1B0000 becomes
                // 8E 1B 00 00.
                var subAdd = new byte[] { (byte)(currentSecAddress >> 24), (byte)(currentSecAddress >> 16), (byte)(currentSecAddress >> 8), (byte)(currentSecAddress) };
                var setMemModeCmd = CreateCmdForOkResponse(23, subAdd, new byte[] { });
                if (WaitUntilCmdDoneWithSetErrorToOperation(setMemModeCmd))
                {
                    return;
                }
                // Updated after each successful sector, so after a failure the last reported ratio
                // shows how many sectors were erased; with 28 sectors, finishing i = 13 reports
                // 14/28 = 0.5.
                SetOpProgressRatio((double)(i + 1) / numberOfBlocks);
            }

            SetOpSuccDone();
        }

        protected override string GetThreadName()
        {
            return "ULoggerFlashEraseOpThread";
        }
    }
}
