/*
 * Provides the ULogger ping and login sequences as static routines that take command factories and
 * a wait helper as delegates, so other operation threads can reuse them. Ping sends start-comm
 * and, for a 56-byte reply, one extra command 19 whose fourth data byte completes
 * ULoggerPingResponseData. PingWithLogin wraps the same steps, plus a login with command 2, in one
 * tightly coupled command. Its handler runs PingWithLoginInternal, which executes each inner
 * command directly through the general command delegate. Ping and PingWithLogin return true to
 * stop, while PingWithLoginInternal returns true on success and hands back any error through an
 * out exception.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    public class ULoggerPingOpThread : ULoggerOpThread
    {
        public ULoggerPingOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// A plain ping needs no credentials, so the operation accepts a null request object.
        /// </summary>
        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        /// <summary>
        /// Body sends start-comm itself through Ping.
        /// </summary>
        protected override bool IsAutoStartCommNeeded()
        {
            return false;
        }

        protected override void Body()
        {
            if (Ping(
                CreateStartCommCmd,
                CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                WaitUntilCmdDoneWithSetErrorToOperation,
                out ULoggerPingResponseData responseData,
                true
                ))
            {
                return;
            }
            SetOpSuccDone(responseData);
        }

        /// <summary>
        /// Returns true when the wait helper reports a stop for either command, leaving
        /// responseData null; returns false after building the response. setOpToDone is passed to
        /// every wait.
        /// </summary>
        public static bool Ping(CreateStartCommCmdDelegate createStartCommCmd,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
            WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            out ULoggerPingResponseData responseData,
            bool setOpToDone, bool serialNumberEqualityCheckRequested = false, int serialNumberForEqualityCheck = 0)
        {
            responseData = null;
            var cmd = createStartCommCmd();
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) { return true; }
            // The reply must be a ULoggerProtocolResponse; its data bytes become the ping
            // response.
            byte[] data = ((ULoggerProtocol.ULoggerProtocolResponse)cmd.Response).Packet.Data;
            byte unknown6 = 0x00;
            // Only a 56-byte start-comm reply triggers the extra command 19; for any other length
            // unknown6 stays 0x00.
            if (data.Length == 56)
            {
                cmd = createCmd(19, new byte[] { 0x82, 0x00, 0x80, 0x00 }, new byte[] { 0x01 }, 256);
                if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) { return true; }
                unknown6 = ((ULoggerProtocol.ULoggerProtocolResponse)cmd.Response).Packet.Data[3];
            }
            responseData = new ULoggerPingResponseData(data, unknown6);
            // A serial mismatch throws instead of returning true, so callers see it as an
            // exception and not as a stop result.
            if (serialNumberEqualityCheckRequested && responseData.SerialNumber != serialNumberForEqualityCheck)
            {
                throw DevCommException.Create($"Expected device SN: {serialNumberForEqualityCheck}, detected device SN: {responseData.SerialNumber}", DevCommErrorEnum.WrongU0056MBMasterLogger);
            }
            return false;
        }

        /// <summary>
        /// Same as the overload below, but discards the logged-in user byte.
        /// </summary>
        public static bool PingWithLogin(OpRequestDataWithSecureCommCredentials requestDataWithSecureCommCredentials,
            CreateStartCommCmdDelegate createStartCommCmd,
            CreateTightlyCoupledHandlerOnlyCmdDelegate createTightlyCoupledHandlerOnlyCmd,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
            WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            out ULoggerPingResponseData responseData,
            bool setOpToDone, bool serialNumberEqualityCheckRequested = false, int serialNumberForEqualityCheck = 0)
        {
            return PingWithLogin(
                requestDataWithSecureCommCredentials,
                createStartCommCmd,
                createTightlyCoupledHandlerOnlyCmd, createCmd,
                waitUntilCmdDoneWithSetErrorToOperation,
                out responseData, setOpToDone,
                out byte _,
                serialNumberEqualityCheckRequested, serialNumberForEqualityCheck
                );
        }

        public static bool PingWithLogin(OpRequestDataWithSecureCommCredentials requestData,
            CreateStartCommCmdDelegate createStartCommCmd,
            CreateTightlyCoupledHandlerOnlyCmdDelegate createTightlyCoupledHandlerOnlyCmd,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
            WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            out ULoggerPingResponseData responseData,
            bool setOpToDone,
            out byte logUser, bool serialNumberEqualityCheckRequested = false, int serialNumberForEqualityCheck = 0)
        {
            // 255 stays the result whenever no login took place.
            logUser = 255;
            responseData = null;
            ULoggerPingResponseData tmpPingResponseData = null;
            byte? tmpLoggedInUser = null;
            Command cmd = createTightlyCoupledHandlerOnlyCmd();
            // The handler runs when the command is executed during the wait below and writes the
            // captured locals, which are copied out only after that.
            cmd.TightlyCoupledHandler = (iCmd, iGeneralCommand) =>
            {
                if (!PingWithLoginInternal(requestData, iGeneralCommand, createStartCommCmd, createCmd, out tmpPingResponseData, out tmpLoggedInUser, out Exception commException))
                {
                    // The inner failure is attached to the outer command, so the wait helper and
                    // cmd.SuccDone both see it.
                    iCmd.SetError(commException);
                }
            };
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) { return true; }
            // Even when the wait helper does not stop, an unsucceeded command still returns true,
            // with responseData left null.
            if (cmd.SuccDone)
            {
                responseData = tmpPingResponseData;
                // A null user (device without secure comm) maps to the same 255 default.
                logUser = tmpLoggedInUser ?? 255;
                if (serialNumberEqualityCheckRequested && responseData.SerialNumber != serialNumberForEqualityCheck)
                {
                    throw DevCommException.Create($"Expected device SN: {serialNumberForEqualityCheck}, detected device SN: {responseData.SerialNumber}", DevCommErrorEnum.WrongU0056MBMasterLogger);
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Runs start-comm, the optional command 19 and the login step in order; the first failing
        /// step stores its exception in commException and returns false.
        /// </summary>
        public static bool PingWithLoginInternal(OpRequestDataWithSecureCommCredentials requestData,
            Command.GeneralCommandDelegate generalCommand,
            CreateStartCommCmdDelegate createStartCommCmd,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
            out ULoggerPingResponseData pingResponseData,
            out byte? loggedInUser, out Exception commException)
        {
            pingResponseData = null;
            loggedInUser = null;
            commException = null;
            // Each command runs synchronously through the outer command's general delegate;
            // exceptions become the command's error, so each step checks SuccDone instead of
            // catching.
            var execCommand = new Action<Command>((command) =>
            {
                try
                {
                    generalCommand(command.DeviceIdent, command.Request, command.Response);
                }
                catch (Exception ge)
                {
                    command.SetError(ge);
                }
            });
            Command cmd = createStartCommCmd();
            execCommand(cmd);
            if (!cmd.SuccDone)
            {
                commException = cmd.CommException;
                return false;
            }
            byte[] data = ((ULoggerProtocol.ULoggerProtocolResponse)cmd.Response).Packet.Data;
            byte unknown6 = 0x00;
            if (data.Length == 56)
            {
                cmd = createCmd(19, new byte[] { 0x82, 0x00, 0x80, 0x00 }, new byte[] { 0x01 }, 256);
                execCommand(cmd);
                if (!cmd.SuccDone)
                {
                    commException = cmd.CommException;
                    return false;
                }
                unknown6 = ((ULoggerProtocol.ULoggerProtocolResponse)cmd.Response).Packet.Data[3];
            }
            pingResponseData = new ULoggerPingResponseData(data, unknown6);
            // Devices that do not request secure communication succeed here with loggedInUser
            // still null.
            if (!pingResponseData.SecureCommRequested) { return true; }

            // Secure communication without credentials fails with a required-protocol error before
            // anything else is sent.
            if (requestData == null || requestData.SecureCommCredentials == null)
            {
                commException = DevCommException.Create(DevCommErrorEnum.ULogger_Login_RequiredProtocol);
                return false;
            }
            SecureCommCredentials credentials = requestData.SecureCommCredentials;

            // kodArray has 24 bytes: bytes 0 to 15 hold the username in the platform default
            // encoding, cut at 16 bytes and zero-padded, and bytes 16 to 23 hold the checksum.
            byte[] usernameArray = Encoding.Default.GetBytes(credentials.Username ?? "");
            byte[] kodArray = new byte[24];
            System.Array.Copy(usernameArray, 0, kodArray, 0, usernameArray.Length > 16 ? 16 : usernameArray.Length);

            byte[] nb = pingResponseData.NB;
            byte[] hesloArray;
            // hesloArray is SHA-1 (20 bytes) of the cleartext password, or a copy of the stored
            // hash; a stored hash that is null or shorter than 8 bytes falls back to SHA-1 of an
            // empty string. Only its first 8 bytes are used below.
            if (credentials.PasswordType == SecureCommCredentials.PasswordTypeEnum.CleartextPassword)
            {
                using (var sha1 = new SHA1CryptoServiceProvider())
                {
                    hesloArray = sha1.ComputeHash(Encoding.Default.GetBytes(credentials.Password ?? ""));
                }
            }
            else
            {
                if (credentials.Sha1Pass == null || (credentials.Sha1Pass != null && credentials.Sha1Pass.Length < 8))
                {
                    using (var sha1 = new SHA1CryptoServiceProvider())
                    {
                        hesloArray = sha1.ComputeHash(Encoding.Default.GetBytes(""));
                    }
                }
                else
                {
                    hesloArray = new byte[credentials.Sha1Pass.Length];
                    credentials.Sha1Pass.CopyTo(hesloArray, 0);
                }
            }
            // Each checksum byte is the sum, modulo 256, of hesloArray[j] XOR the nonce byte
            // rotated left j times; with all-zero hash bytes and nb[ii] = 0x01, the sum is
            // 1+2+4+...+128 = 0xFF.
            byte[] checksum = new byte[8];
            for (int ii = 0; ii < 8; ii++)
            {
                checksum[ii] = 0;
                var nbByte = nb[ii];
                for (int j = 0; j < 8; j++)
                {
                    checksum[ii] += (byte)(hesloArray[j] ^ nbByte);
                    // Together the two branches form an 8-bit rotate left, so 0x81 becomes 0x03
                    // and 0x40 becomes 0x80.
                    if ((nbByte & 0x80) != 0)
                    {
                        nbByte = (byte)((nbByte << 1) | 0x01);
                    }
                    else
                    {
                        nbByte = (byte)((nbByte << 1) & 0xFE);
                    }
                }
            }

            System.Array.Copy(checksum, 0, kodArray, 16, 8);
            // Login is command 2 at the zero sub-address with the 24-byte kodArray as payload.
            cmd = createCmd(0x02, new byte[] { 0x00, 0x00, 0x00, 0x00 }, kodArray, 1);
            execCommand(cmd);
            if (!cmd.SuccDone)
            {
                bool wrongLoginOrPassword = false;
                BeltevoProtocolWithPNResponse respl = (BeltevoProtocolWithPNResponse)cmd.Response;
                // A device error code of 0xbc is reported as a failed login; any other failure
                // passes on the command's own exception.
                if (BeltevoProtocolWithPN.IsErrorResponse(respl) && BeltevoProtocolWithPN.GetError(respl) == 0xbc)
                {
                    wrongLoginOrPassword = true;
                }
                if (wrongLoginOrPassword)
                {
                    commException = DevCommException.Create(DevCommErrorEnum.ULogger_Login_LoginFailed);
                }
                else
                {
                    commException = cmd.CommException;
                }
                return false;
            }
            // The first data byte of the login reply is the logged-in user.
            loggedInUser = ((ULoggerProtocol.ULoggerProtocolResponse)cmd.Response).Packet.Data[0];
            return true;
        }

        protected override string GetThreadName()
        {
            return "ULoggerPing";
        }
    }
}
