/*
 * Turns RSLogger read results into MSX entry sets. RSLoggerReadDataMemoryResponseData carries the
 * raw data memory, the configuration read with it and a status word. MsxRSLoggerHelper creates the
 * info blocks, fills the configuration and data blocks, writes RTC values into the device info
 * block, and leaves the record info block to MsxHelper. The two data-memory overloads differ only
 * in how the entry set is created, either from a path, serial number and time or from a file name.
 * The configuration-only export uses an empty data block and a fixed record note.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Melvitia.CommService.Common.Common;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.MSXUtils;
using Melvitia.MSXUtils.RSLogger;
using Melvitia.StringUtils;
using Melvitia.Types;
using Melvitia.Utils;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    [DataContract]
    public class RSLoggerReadDataMemoryResponseData : RSLoggerResponseData, IRecordsResponseData
    {
        /// <summary>
        /// The raw device data memory, which is placed into the MSX data block.
        /// </summary>
        [DataMember]
        public byte[] Data { get; set; }
        [DataMember]
        public RSLoggerReadConfResponseData ReadConfData { get; set; }
        [DataMember]
        public byte StatusWordHi { get; set; }
        [DataMember]
        public byte StatusWordLo { get; set; }
    }

    public static class MsxRSLoggerHelper
    {
        public static MSXEntriesRSLogger DataMemoryToMsxEntries(RSLoggerReadDataMemoryResponseData responseData, string path, int serialNumber, DateTime dateTime, ProgramID programID, string recordNote)
        {
            // ReadConfData and its RTCResponseData must be non-null, because both are dereferenced
            // below without checks.
            MSXEntriesRSLogger msx = CreateMsx(path, serialNumber, dateTime);
            msx.DevConfBlock = new MSXBlock(1, responseData.ReadConfData.ConfData);
            msx.DevDataBlock = new MSXBlock(1, responseData.Data);
            SetDevInfoBlock(responseData.ReadConfData, msx);
            // The record info receives the communication-service clock value, not the device
            // clock.
            MsxHelper.SetRecInfoBlock(responseData.ReadConfData.FwVer, responseData.ReadConfData.RTCResponseData.DtCommService, programID, recordNote, msx.RecInfoBlock);
            return msx;
        }

        /// <summary>
        /// Follows the same steps as the overload above, except that the entry set is created from
        /// a file name alone.
        /// </summary>
        public static MSXEntriesRSLogger DataMemoryToMsxEntries(RSLoggerReadDataMemoryResponseData responseData, string fileName, ProgramID programID, string recordNote)
        {
            MSXEntriesRSLogger msx = CreateMsx(fileName);
            msx.DevConfBlock = new MSXBlock(1, responseData.ReadConfData.ConfData);
            msx.DevDataBlock = new MSXBlock(1, responseData.Data);
            SetDevInfoBlock(responseData.ReadConfData, msx);
            MsxHelper.SetRecInfoBlock(responseData.ReadConfData.FwVer, responseData.ReadConfData.RTCResponseData.DtCommService, programID, recordNote, msx.RecInfoBlock);
            return msx;
        }

        /// <summary>
        /// Device info layout: bytes 0x00–0x07 hold the device time and 0x08–0x0F the service time,
        /// each as DateTime.ToBinary in BitConverter byte order. The alarm minute, hour and day
        /// follow at 0x10, 0x11 and 0x12. Reading the times back needs DateTime.FromBinary so that
        /// their Kind is kept.
        /// </summary>
        private static void SetDevInfoBlock(RSLoggerReadConfResponseData readConfData, MSXEntriesRSLogger msx)
        {
            Array.Copy(BitConverter.GetBytes(readConfData.RTCResponseData.DtDevice.ToBinary()), 0, msx.DevInfoBlock.Data, 0x00, 8);
            Array.Copy(BitConverter.GetBytes(readConfData.RTCResponseData.DtCommService.ToBinary()), 0, msx.DevInfoBlock.Data, 0x08, 8);
            msx.DevInfoBlock.Data[0x10] = readConfData.RTCResponseData.MinuteAlarm;
            msx.DevInfoBlock.Data[0x11] = readConfData.RTCResponseData.HourAlarm;
            msx.DevInfoBlock.Data[0x12] = readConfData.RTCResponseData.DayAlarm;
        }

        /// <summary>
        /// Each entry set gets its three info blocks here. The device info block's 0x20 (32) must
        /// leave room for the bytes SetDevInfoBlock writes at offsets 0x00–0x12.
        /// </summary>
        private static MSXEntriesRSLogger CreateMsx(string path, int serialNumber, DateTime dateTime)
        {
            MSXEntriesRSLogger msx = new MSXEntriesRSLogger(path, serialNumber, dateTime);

            msx.PCInfoBlock = new MSXBlock(1, 0x00);
            msx.DevInfoBlock = new MSXBlock(1, 0x20);
            msx.RecInfoBlock = new MSXBlock(1, 0x120);

            return msx;
        }

        private static MSXEntriesRSLogger CreateMsx(string fileName)
        {
            MSXEntriesRSLogger msx = new MSXEntriesRSLogger(fileName);

            msx.PCInfoBlock = new MSXBlock(1, 0x00);
            msx.DevInfoBlock = new MSXBlock(1, 0x20);
            msx.RecInfoBlock = new MSXBlock(1, 0x120);

            return msx;
        }

        public static MSXEntriesRSLogger ConfigToMsxEntries(RSLoggerReadConfResponseData readConfData, string path, int serialNumber, DateTime dateTime, ProgramID programID)
        {
            MSXEntriesRSLogger msx = CreateMsx(path, serialNumber, dateTime);

            // A configuration-only export gets a data block built with 0 and the fixed note
            // "Configuration only" instead of a note from the caller.
            msx.DevDataBlock = new MSXBlock(0x01, 0);
            msx.DevConfBlock = new MSXBlock(0x01, readConfData.ConfData);
            
            SetDevInfoBlock(readConfData, msx);

            MsxHelper.SetRecInfoBlock(readConfData.FwVer, readConfData.RTCResponseData.DtCommService, programID, "Configuration only", msx.RecInfoBlock);

            return msx;
        }
    }
}
