using System;
using System.Linq;
using Melvitia.MSXUtils;
using Melvitia.MSXUtils.Multilogger;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    /// <summary>
    /// Represents entries in memory - PC, DeviceInfo, DeviceConf, ReservedSpace, RecInfoBlock and rest of device data memory.
    /// </summary>
    public static class MsxMultiloggerHelper
    {
        /// <summary>
        /// Creates the entry set for a new record identified by path, serial number and download
        /// time.
        /// </summary>
        public static MSXEntriesMultilogger DataMemoryToMsxEntries(MultiloggerReadDataMemoryResponseData responseData, string path, int serialNumber, DateTime downloadTime, ProgramID programID, string recordNote) //u loggeru zatím také tak nemusím dávat vedle sebe responsedata
        {
            MSXEntriesMultilogger msx = new MSXEntriesMultilogger(path, serialNumber, downloadTime);

            return UpdateMsxEntries(responseData, programID, recordNote, msx);
        }

        /// <summary>
        /// Same as the other overload, but the entry set is created from a file name only.
        /// </summary>
        public static MSXEntriesMultilogger DataMemoryToMsxEntries(MultiloggerReadDataMemoryResponseData responseData, string fileName, ProgramID programID, string recordNote)
        {
            MSXEntriesMultilogger msx = new MSXEntriesMultilogger(fileName);

            return UpdateMsxEntries(responseData, programID, recordNote, msx);
        }

        /// <summary>
        /// Every block is built with a first argument of 1; the record info block is 288 bytes and
        /// is filled in by SetRecInfoBlock below.
        /// </summary>
        private static MSXEntriesMultilogger UpdateMsxEntries(MultiloggerReadDataMemoryResponseData responseData, ProgramID programID, string recordNote, MSXEntriesMultilogger msx) //u loggeru zatím také tak nemusím dávat vedle sebe responsedata
        {
            // PC info block (zatím není defined)
            msx.PCInfoBlock = new MSXBlock(1, 0);

            // Device conf code block
            msx.DevConfBlock = new MSXBlock(1, responseData.ReadConfData.ConfData);

            // Device data block
            msx.DevDataBlock = new MSXBlock(1, responseData.Data);

            // Device info block of reading from device
            msx.DevInfoBlock = new MSXBlock(1, responseData.ReadConfData.DeviceInfoData);


            // Rec info block
            msx.RecInfoBlock = new MSXBlock(1, 288);

            // Device serial number
            short devSerialNumber = BitConverter.ToInt16(responseData.ReadConfData.DeviceInfoData, 0);
            

            // The serial number is the first two bytes of DeviceInfoData, so that must be set and
            // hold at least 2 bytes, and RtcBasic must be non-null.
            MsxHelper.SetRecInfoBlock(devSerialNumber,                              //serial number
                                      responseData.ReadConfData.RtcBasic.DtCommService,   //download time.
                                      programID,
                                      recordNote,
                                      msx.RecInfoBlock);

            return msx;
        }
    }
}
