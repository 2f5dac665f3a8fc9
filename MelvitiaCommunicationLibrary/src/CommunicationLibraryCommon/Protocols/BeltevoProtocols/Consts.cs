using System;
using System.Collections.Generic;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols
{
    public static class Consts
    {
        /// <summary>
        /// The all-zero sub-address; a new array each time, since a parsed packet writes into its
        /// sub-address.
        /// </summary>
        public static byte[] ADDRESS_ZERO
        {
            get { return new byte[4]; }
        }

        /// <summary>
        /// Sender byte of a request: 1, the PC (this service's choice). Devices answer with their
        /// own sender (4 Multilogger, 6 ULogger, 10 SgxSensor).
        /// </summary>
        public static readonly IEnumerable<byte> ALLOWED_SENDER_REQUEST_VALUES = new byte[] { 0x01 };
    }

    /// <summary>
    /// What the device's setup-act byte says: no mode, Beltevo setup or gas-freely mode.
    /// </summary>
    public enum SetupActEnum
    {
        None = 0,
        BeltevoSetup,
        GasFreely,
    }

    public static class SetupActHelper
    {
        /// <summary>
        /// The setup-act byte is the mode number that command 28 writes as pConf + 2: 2 Beltevo
        /// setup, 8 gas-freely; their cancels (3, 9) and anything else mean no mode.
        /// </summary>
        public static SetupActEnum WhatSetupActSays(byte setupAct)
        {
            switch (setupAct)
            {
                case 2: return SetupActEnum.BeltevoSetup;
                case 8: return SetupActEnum.GasFreely;
                default: return SetupActEnum.None;
            }
        }

        /// <summary>
        /// The error of an operation that finds the device already in the given mode.
        /// </summary>
        public static DevCommErrorEnum SetupActEnumToOperationErrorEnum(SetupActEnum mode)
        {
            switch (mode)
            {
                case SetupActEnum.BeltevoSetup: return DevCommErrorEnum.ULogger_Operation_BeltevoSetupActive;
                case SetupActEnum.GasFreely: return DevCommErrorEnum.ULogger_Operation_GasFreelyActive;
                default: throw new ArgumentException("No setup act mode is active.");
            }
        }
    }

    public static class AStateHelper
    {
        /// <summary>
        /// The device state word, big-endian.
        /// </summary>
        public static ushort ByteArrayToAState(byte[] data, int offset)
        {
            return (ushort)(data[offset] << 8 | data[offset + 1]);
        }
    }

    public enum MultiloggerProtocolCmdGroupEnum
    {
        Std,
    }
}
