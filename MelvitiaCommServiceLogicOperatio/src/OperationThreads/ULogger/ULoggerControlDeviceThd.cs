/*
 * Sends one device-control command to a ULogger, picked by the requested action. Each action maps
 * to a four-byte sub-address and a one- or two-byte payload. These go into command code 31, which
 * expects an OK response. Body then waits for that command. A true result from the wait helper
 * ends Body early, and only a false result reaches SetOpSuccDone.
 */
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    public class ULoggerControlDeviceThd : ULoggerOpThread
    {
        public ULoggerControlDeviceThd(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// Direct cast, so a request object of any other type throws InvalidCastException here
        /// instead of yielding null; GetOpRequestDataType declares the type expected.
        /// </summary>
        private ULoggerControlDeviceRequestData RequestData => (ULoggerControlDeviceRequestData)requestData;

        protected override Type GetOpRequestDataType()
        {
            return typeof(ULoggerControlDeviceRequestData);
        }

        protected override string GetThreadName()
        {
            return "ULoggerControlDevice";
        }

        protected override void Body()
        {
            byte[] startSetupActSubAddress = null;
            byte[] startSetupActRequestData = null;
            // Both setup-mode actions use sub-address 00 00 00 02 and differ only in the payload
            // byte (1 starts, 0 cancels); both gas-freely actions use 00 00 00 03 with two-byte
            // payloads 01 00 and 03 00.
            switch (RequestData.Action)
            {
                case ULoggerControlDeviceEnum.BeltevoSetupMode_KeepAlive_Start:
                    {
                        startSetupActSubAddress = new byte[] { 0x0, 0x0, 0x0, 0x2 };
                        startSetupActRequestData = new byte[] { 0x1 };
                        break;
                    }
                case ULoggerControlDeviceEnum.BeltevoSetupMode_Cancel:
                    {
                        startSetupActSubAddress = new byte[] { 0x0, 0x0, 0x0, 0x2 };
                        startSetupActRequestData = new byte[] { 0x0 };
                        break;
                    }
                case ULoggerControlDeviceEnum.GasFreelyMode_KeepAlive_Start:
                    {
                        startSetupActSubAddress = new byte[] { 0x0, 0x0, 0x0, 0x3 };
                        startSetupActRequestData = new byte[] { 0x1, 0x0 };
                        break;
                    }
                case ULoggerControlDeviceEnum.GasFreelyMode_Cancel:
                    {
                        startSetupActSubAddress = new byte[] { 0x0, 0x0, 0x0, 0x3 };
                        startSetupActRequestData = new byte[] { 0x3, 0x0 };
                        break;
                    }
                // Any other enum value throws here, before a command is built, so the two null
                // arrays can never reach CreateCmdForOkResponse.
                default: throw new InvalidOperationException("ULoggerControlDeviceThd.Body: unexpected RequestData.Action value");
            }
            var startSetupActCmd = CreateCmdForOkResponse(31, startSetupActSubAddress, startSetupActRequestData);
            if (WaitUntilCmdDoneWithSetErrorToOperation(startSetupActCmd))
            {
                return;
            }
            SetOpSuccDone();
        }
    }
}
