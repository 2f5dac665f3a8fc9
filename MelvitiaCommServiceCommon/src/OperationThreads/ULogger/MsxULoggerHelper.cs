/*
 * Converts a ULogger data-memory response into an MSXEntriesULogger. The two public overloads
 * differ only in how the MSXEntriesULogger is constructed: one takes a path, serial number and
 * download time, the other takes a file name. Both then pass it to UpdateMsxEntries, which fills
 * the PC info, device configuration, device data, device info and record info blocks. The
 * configuration, device info and RTC time all come from responseData.ReadConfData, so that object
 * must be fully populated.
 */
using System;
using IntID_16 = System.Int16;
using Melvitia.Types;
using Melvitia.MSXUtils;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.MSXUtils.ULogger;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    public static class MsxULoggerHelper
    {
        /// <summary>
        /// Konvertuje data pro ULogger do podoby MSX souboru.
        /// </summary>
        /// <param name="responseData">Surová data</param>
        /// <param name="path">Cesta k souboru.</param>
        /// <param name="serialNumber">Výrobní číslo</param>
        /// <param name="downloadTime">Čas stažení dat ze zařízení.</param>
        public static MSXEntriesULogger DataMemoryToMsxEntries(ULoggerReadDataMemoryResponseData responseData, String path, int serialNumber, DateTime downloadTime, ProgramID programID, string recordNote)
        {
            // The serial number and download time are passed only to the MSXEntriesULogger
            // constructor. The block data below comes from the response alone.
            MSXEntriesULogger msx = new MSXEntriesULogger(path, serialNumber, downloadTime);
            return UpdateMsxEntries(responseData, programID, recordNote, msx);
        }

        /// <summary>
        /// Konvertuje data pro ULogger do podoby MSX souboru.
        /// </summary>
        /// <param name="responseData">Surová data</param>
        /// <param name="fileName">Jméno souboru.</param>
        public static MSXEntriesULogger DataMemoryToMsxEntries(ULoggerReadDataMemoryResponseData responseData, String fileName, ProgramID programID, string recordNote)
        {
            MSXEntriesULogger msx = new MSXEntriesULogger(fileName);
            return UpdateMsxEntries(responseData, programID, recordNote, msx);
        }

        private static MSXEntriesULogger UpdateMsxEntries(ULoggerReadDataMemoryResponseData responseData, ProgramID programID, string recordNote, MSXEntriesULogger msx)
        {
            // The PC info block is created from the integer overload with 0, not from device
            // bytes.
            msx.PCInfoBlock = new MSXBlock(1, 0);

            // Takes the configuration bytes from the conf response that is stored next to the data
            // memory.
            msx.DevConfBlock = new MSXBlock(1, responseData.ReadConfData.ConfData);

            // The raw data memory bytes become the device data block without changes.
            msx.DevDataBlock = new MSXBlock(1, responseData.Data);

            msx.DevInfoBlock = new MSXBlock(1, responseData.ReadConfData.DeviceInfoData);

            // The record info block must exist before the next call, which receives it as the
            // block to fill.
            msx.RecInfoBlock = new MSXBlock(1, 288); //0x120
            // BitConverter.ToInt16 reads the first two bytes of DeviceInfoData in machine byte
            // order. The PC-side time comes from ReadConfData.RtcBasic.DtCommService, so RtcBasic
            // must be readable on that response.
            MsxHelper.SetRecInfoBlock(BitConverter.ToInt16(responseData.ReadConfData.DeviceInfoData, 0), responseData.ReadConfData.RtcBasic.DtCommService, programID, recordNote, msx.RecInfoBlock);

            return msx;
        }
    }
}
