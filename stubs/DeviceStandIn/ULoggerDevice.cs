// Stand-in for a ULogger device (no device exists here): it answers the ULogger commands that the
// op threads send, from its own state.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.UsbHid;
using Melvitia.Utils.CalcUtils;

namespace DeviceStandIn
{
    /// <summary>
    /// A ULogger: a memory image it reads and erases, its serial number, its credentials and its
    /// setup mode, which later pings report. The values that the first commit does not pin are
    /// chosen here and in the op threads alike:
    /// - start comm is command 1 with no data (ULoggerOpThread.StartCommCmdCode);
    /// - the flash is 2 MiB at 0x8E000000 in sectors of 64 KiB, the configuration at 0x8E1C0000 and
    ///   the device info at 0x8E1B0000 (ULoggerReadConfigurationOpThread);
    /// - the RTC is the first 8 bytes of the page at 0x82000000, and byte 3 of the page at
    ///   0x82008000 is 1 when the device asks for a login;
    /// - its error bytes: 0xBC wrong login, 0x81 unknown command, 0x83 wrong address or data (none
    ///   is 0x8A or 0x82, which the protocol repeats).
    /// - as an XPort module it answers the Ethernet search datagram {0x4E} with 0x4E and its serial
    ///   number in BCD (the service's DetectorService sends and reads the same).
    /// Replies are framed as the communication library's packet builder frames them (its BuildPacket
    /// takes only the PC's requests): sender 6, the request's packet number, CRC16, COBS.
    /// </summary>
    public class ULoggerDevice
    {
        public const uint FlashAddress = 0x8E000000;
        public const int FlashLength = 0x200000;
        public const int SectorSize = 0x10000;
        public const uint ConfAddress = 0x8E1C0000;
        public const uint RtcPageAddress = 0x82000000;
        public const uint SecureCommPageAddress = 0x82008000;
        private const int PageSize = 256;
        private const byte ReplySender = 6;
        private const byte OkCmdCode = 0x10;
        private const byte WrongLogin = 0xBC, UnknownCommand = 0x81, WrongInput = 0x83;

        private readonly object sync = new object();
        private readonly byte[] flash = new byte[FlashLength];
        private readonly byte[] nb = new byte[8];
        private readonly Random random = new Random();

        /// <summary>
        /// username and password null: the device asks for no login.
        /// </summary>
        public ULoggerDevice(int serialNumber, string username, string password)
        {
            SerialNumber = serialNumber;
            Username = username;
            Password = password;
            for (int i = 0; i < flash.Length; i++)
            {
                flash[i] = (byte)(i * 7 + (i >> 8));
            }
        }

        public int SerialNumber { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
        public byte NConf { get; private set; } = 1;

        /// <summary>
        /// The SetupAct byte of the ping: 0 none, 2 Beltevo setup, 8 gas-freely.
        /// </summary>
        public byte SetupAct { get; private set; }

        public byte ServiceMode { get; private set; }

        /// <summary>
        /// Bit n-1 set while alarm n is active.
        /// </summary>
        public int ActiveAlarms { get; private set; } = 7;

        public byte[] ReadFlash(uint address, int length)
        {
            lock (sync)
            {
                byte[] data = new byte[length];
                Array.Copy(flash, address - FlashAddress, data, 0, length);
                return data;
            }
        }

        /// <summary>
        /// The reply frame to a request: same command code and sub-address for start comm, memory
        /// read and login, the OK reply for the rest, the error reply for wrong input.
        /// </summary>
        public byte[] Answer(BeltevoProtocolWithPNPacket request)
        {
            lock (sync)
            {
                byte error = Execute(request, out byte[] data);
                if (error != 0)
                {
                    return Frame(request.PacketNumber, 0, new byte[4], new[] { error });
                }

                return data == null
                    ? Frame(request.PacketNumber, OkCmdCode, new byte[4], Encoding.ASCII.GetBytes("OK"))
                    : Frame(request.PacketNumber, request.CommandCode, request.SubAddress, data);
            }
        }

        private byte Execute(BeltevoProtocolWithPNPacket request, out byte[] data)
        {
            data = null;
            byte[] d = request.Data;
            uint address = (uint)(request.SubAddress[0] << 24 | request.SubAddress[1] << 16 | request.SubAddress[2] << 8 | request.SubAddress[3]);
            switch (request.CommandCode)
            {
                case 1:
                    random.NextBytes(nb);
                    data = PingFrame();
                    return 0;
                case 19:
                    data = d.Length == 1 && d[0] >= 1 && d[0] <= 16 ? ReadMemory(address, d[0] * PageSize) : null;
                    return data == null ? WrongInput : (byte)0;
                case 2:
                    if (Password == null) { return UnknownCommand; }
                    if (d.Length != 24) { return WrongInput; }
                    if (!d.SequenceEqual(LoginCode())) { return WrongLogin; }
                    data = new byte[] { 1 };
                    return 0;
                case 4:
                    if (d.Length != 9 || d[8] < 1 || d[8] > 3 || Enumerable.Range(0, 8).Any(i => (d[i] ^ 0xA3) != nb[i])) { return WrongInput; }
                    ServiceMode = d[8];
                    return 0;
                case 23:
                    if (d.Length != 0 || address < FlashAddress || address >= FlashAddress + FlashLength || address % SectorSize != 0) { return WrongInput; }
                    for (int i = 0; i < SectorSize; i++)
                    {
                        flash[address - FlashAddress + i] = 0xFF;
                    }
                    if (address == ConfAddress) { NConf++; }
                    return 0;
                case 25:
                    if (address < 1 || address > 3 || d.Length != 2 || (d[0] << 8 | d[1]) > 9999) { return WrongInput; }
                    ActiveAlarms &= ~(1 << (int)(address - 1));
                    return 0;
                case 28:
                    if (d.Length != 1) { return WrongInput; }
                    switch (d[0] + 2)
                    {
                        case 2: case 8: SetupAct = (byte)(d[0] + 2); return 0;
                        case 3: case 9: SetupAct = 0; return 0;
                        default: return WrongInput;
                    }
                case 31:
                    string action = address + ":" + BitConverter.ToString(d);
                    switch (action)
                    {
                        case "2:01": SetupAct = 2; return 0;
                        case "3:01-00": SetupAct = 8; return 0;
                        case "2:00": case "3:03-00": SetupAct = 0; return 0;
                        default: return WrongInput;
                    }
                default:
                    return UnknownCommand;
            }
        }

        /// <summary>
        /// The 56-byte ping frame: Scom, Kind, serial number in BCD, description, NB (a new nonce
        /// each start comm), FW, Fwx, NConf, SetupAct, CustID, SwApi.
        /// </summary>
        private byte[] PingFrame()
        {
            byte[] data = new byte[56];
            data[1] = 1;
            BcdSerialNumber().CopyTo(data, 2);
            Encoding.ASCII.GetBytes("ULogger stand-in").CopyTo(data, 6);
            nb.CopyTo(data, 38);
            data[46] = 1;
            data[52] = NConf;
            data[53] = SetupAct;
            data[55] = 1;
            return data;
        }

        /// <summary>
        /// The answer to the Ethernet search datagram.
        /// </summary>
        public byte[] SearchAnswer()
        {
            return new byte[] { 0x4E }.Concat(BcdSerialNumber()).ToArray();
        }

        private byte[] BcdSerialNumber()
        {
            byte[] bcd = new byte[4];
            for (int i = 0, sn = SerialNumber; i < 4; i++, sn /= 100)
            {
                bcd[3 - i] = Bcd(sn % 100);
            }
            return bcd;
        }

        private byte[] ReadMemory(uint address, int length)
        {
            if (address >= FlashAddress && address + length <= FlashAddress + FlashLength)
            {
                return ReadFlash(address, length);
            }

            byte[] page = new byte[PageSize];
            if (address == SecureCommPageAddress && length == PageSize)
            {
                page[3] = (byte)(Password != null ? 1 : 0);
                return page;
            }

            if (address == RtcPageAddress && length == PageSize)
            {
                DateTime now = DateTime.Now;
                new byte[] { 0, Bcd(now.Second), Bcd(now.Minute), Bcd(now.Hour), Bcd(now.Day), Bcd((int)now.DayOfWeek), Bcd(now.Month), Bcd(now.Year % 100) }.CopyTo(page, 0);
                return page;
            }

            return null;
        }

        /// <summary>
        /// User name (16 bytes) and the checksum of the first 8 bytes of the password's SHA1 with
        /// the nonce, each nonce byte rotated left after each step, as the login op thread computes it.
        /// </summary>
        private byte[] LoginCode()
        {
            byte[] code = new byte[24];
            byte[] user = Encoding.ASCII.GetBytes(Username ?? "");
            Array.Copy(user, code, Math.Min(16, user.Length));
            byte[] hash = new SHA1CryptoServiceProvider().ComputeHash(Encoding.ASCII.GetBytes(Password));
            for (int i = 0; i < 8; i++)
            {
                byte nbByte = nb[i];
                for (int j = 0; j < 8; j++)
                {
                    code[16 + i] += (byte)(hash[j] ^ nbByte);
                    nbByte = (byte)(nbByte << 1 | nbByte >> 7);
                }
            }
            return code;
        }

        private static byte Bcd(int value)
        {
            return (byte)(value / 10 << 4 | value % 10);
        }

        private static byte[] Frame(byte packetNumber, byte cmdCode, byte[] subAddress, byte[] data)
        {
            byte[] raw = new byte[] { ReplySender, packetNumber, cmdCode }.Concat(subAddress)
                .Concat(new[] { (byte)(data.Length >> 8), (byte)data.Length }).Concat(data).ToArray();
            ushort crc = Crc16.CalcCRC16(raw, 0, raw.Length);
            return COBSCodec.EncodeAndPrependFrameDetect(raw.Concat(new[] { (byte)(crc >> 8), (byte)crc }).ToArray());
        }
    }
}
