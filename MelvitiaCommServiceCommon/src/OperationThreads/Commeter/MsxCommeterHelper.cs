/*
 * Turns a Commeter data-memory read result into MSX entries ready for saving. Each
 * DataMemoryToMsxEntries overload first gets a fresh entries object from the matching CreateMsx
 * overload. It then puts the configuration bytes and the record bytes into their own MSXBlocks and
 * lets MsxHelper.SetRecInfoBlock fill the record info block. The overloads differ only in how the
 * entries object is identified: by directory, serial number and timestamp, or by one file name.
 */
using System;
using Melvitia.MSXUtils;
using Melvitia.MSXUtils.Commeter;
using Melvitia.Utils.ConvertUtils;
using Melvitia.Configuration.Types.Commeter;
using Melvitia.Types;

namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    public static class MsxCommeterHelper
    {
        #region MSX entries - create from datamemory response data

        /// <summary>
        /// Called after read Commeter DataMemory.
        /// </summary>
        /// <param name="responseData">CommeterReadDataMemoryResponseData</param>
        /// <param name="path">directory to save MSX</param>
        /// <param name="serialNumber">serial number of device</param>
        /// <param name="dateTime">timestamp</param>
        /// <param name="programID">program ID</param>
        /// <param name="recordNote">record note</param>
        /// <returns></returns>
        public static MSXEntriesCommeter DataMemoryToMsxEntries(
            CommeterReadDataMemoryResponseData responseData,
            string path, 
            int serialNumber, 
            DateTime dateTime,
            ProgramID programID,
            string recordNote)
        {
            // responseData.ReadConfData and its RTCResponseData must be non-null, because both are
            // dereferenced below with no check.
            MSXEntriesCommeter ret = CreateMsx(path, serialNumber, dateTime);

            ret.DevConfBlock = new MSXBlock(1, responseData.ReadConfData.ConfData);
            ret.DevDataBlock = new MSXBlock(1, responseData.Data);
            // Record info comes from the firmware version and the PC time of the RTC read. If that
            // RTC parse failed, DtCommService was never assigned and holds default(DateTime).
            MsxHelper.SetRecInfoBlock(
                responseData.ReadConfData.FwVer,
                responseData.ReadConfData.RTCResponseData.DtCommService, programID, recordNote, ret.RecInfoBlock);
            
            return ret;
        }

        /// <summary>
        /// Creates the entries with empty PC and device info blocks and a 288-sized record info
        /// block, which must exist before SetRecInfoBlock receives it.
        /// </summary>
        private static MSXEntriesCommeter CreateMsx(string path, int serialNumber, DateTime dateTime)
        {
            MSXEntriesCommeter ret = new MSXEntriesCommeter(path, serialNumber, dateTime);

            ret.PCInfoBlock = new MSXBlock(1, 0);
            ret.DevInfoBlock = new MSXBlock(1, 0);
            ret.RecInfoBlock = new MSXBlock(1, 288);

            return ret;
        }


        /// <summary>
        /// Called by CommService after read Commeter DataMemory
        /// </summary>
        /// <param name="responseData">CommeterReadDataMemoryResponseData</param>
        /// <param name="fileName">path to save MSX</param>
        /// <param name="programID">program ID</param>
        /// <param name="recordNote">record note</param>
        /// <returns></returns>
        public static MSXEntriesCommeter DataMemoryToMsxEntries(
            CommeterReadDataMemoryResponseData responseData,
            string fileName,
            ProgramID programID,
            string recordNote)
        {
            MSXEntriesCommeter ret = CreateMsx(fileName);

            ret.DevConfBlock = new MSXBlock(1, responseData.ReadConfData.ConfData);
            ret.DevDataBlock = new MSXBlock(1, responseData.Data);
            MsxHelper.SetRecInfoBlock(
                responseData.ReadConfData.FwVer,
                responseData.ReadConfData.RTCResponseData.DtCommService, programID, recordNote, ret.RecInfoBlock);

            return ret;
        }

        
        /// <summary>
        /// Uses the same block setup as the path-based CreateMsx, so the two must be kept in step.
        /// </summary>
        private static MSXEntriesCommeter CreateMsx(string fileName)
        {
            MSXEntriesCommeter ret =
                new MSXEntriesCommeter(fileName);

            ret.PCInfoBlock = new MSXBlock(1, 0);
            ret.DevInfoBlock = new MSXBlock(1, 0);
            ret.RecInfoBlock = new MSXBlock(1, 288);

            return ret;
        }

        #endregion
    }
}
