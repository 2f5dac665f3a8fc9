using System;
using System.IO;
using System.Text;
using Melvitia.Types;

namespace Melvitia.MSXUtils
{
    /// <summary>
    /// A block of an MSX record file: its version and its bytes.
    /// </summary>
    public class MSXBlock
    {
        public MSXBlock(int version, int size)
            : this(version, new byte[size])
        {
        }

        public MSXBlock(int version, byte[] data)
        {
            Version = version;
            Data = data;
        }

        public int Version { get; private set; }

        /// <summary>
        /// The stored array itself, so callers can fill it.
        /// </summary>
        public byte[] Data { get; private set; }
    }

    public static class MsxHelper
    {
        /// <summary>
        /// Fills the record info block: id (Int16) at 0, time (DateTime.ToBinary) at 2, program
        /// (UInt16) at 10, all little-endian, and the note in UTF-8 from 12, cut to the block and
        /// padded with zeros.
        /// </summary>
        public static void SetRecInfoBlock(short id, DateTime time, ProgramID programID, string recordNote, MSXBlock recInfoBlock)
        {
            byte[] block = recInfoBlock.Data;
            Array.Clear(block, 0, block.Length);
            Array.Copy(BitConverter.GetBytes(id), 0, block, 0, 2);
            Array.Copy(BitConverter.GetBytes(time.ToBinary()), 0, block, 2, 8);
            Array.Copy(BitConverter.GetBytes((ushort)programID), 0, block, 10, 2);
            byte[] note = Encoding.UTF8.GetBytes(recordNote ?? "");
            Array.Copy(note, 0, block, 12, Math.Min(note.Length, block.Length - 12));
        }
    }

    /// <summary>
    /// The blocks of one MSX record file and the file's name.
    /// </summary>
    public abstract class MSXEntries
    {
        protected MSXEntries(string path, int serialNumber, DateTime dateTime)
            : this(Path.Combine(path, string.Format("{0}_{1:yyyyMMdd_HHmmss}.msx", serialNumber, dateTime)))
        {
        }

        protected MSXEntries(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }

        public MSXBlock PCInfoBlock { get; set; }
        public MSXBlock DevInfoBlock { get; set; }
        public MSXBlock DevConfBlock { get; set; }
        public MSXBlock DevDataBlock { get; set; }
        public MSXBlock RecInfoBlock { get; set; }
    }
}

namespace Melvitia.MSXUtils.ULogger
{
    public class MSXEntriesULogger : MSXEntries
    {
        public MSXEntriesULogger(string path, int serialNumber, DateTime downloadTime) : base(path, serialNumber, downloadTime) { }
        public MSXEntriesULogger(string fileName) : base(fileName) { }
    }
}

namespace Melvitia.MSXUtils.RSLogger
{
    public class MSXEntriesRSLogger : MSXEntries
    {
        public MSXEntriesRSLogger(string path, int serialNumber, DateTime dateTime) : base(path, serialNumber, dateTime) { }
        public MSXEntriesRSLogger(string fileName) : base(fileName) { }
    }
}

namespace Melvitia.MSXUtils.Multilogger
{
    public class MSXEntriesMultilogger : MSXEntries
    {
        public MSXEntriesMultilogger(string path, int serialNumber, DateTime downloadTime) : base(path, serialNumber, downloadTime) { }
        public MSXEntriesMultilogger(string fileName) : base(fileName) { }
    }
}

namespace Melvitia.MSXUtils.Commeter
{
    public class MSXEntriesCommeter : MSXEntries
    {
        public MSXEntriesCommeter(string path, int serialNumber, DateTime dateTime) : base(path, serialNumber, dateTime) { }
        public MSXEntriesCommeter(string fileName) : base(fileName) { }
    }
}
