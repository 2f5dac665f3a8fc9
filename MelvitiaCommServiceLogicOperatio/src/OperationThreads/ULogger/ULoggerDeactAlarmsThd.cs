/*
 * Deactivates one of three ULogger alarms by sending command 25 with an OK-response expectation.
 * The chosen alarm selects the sub-address and the requested PIN, converted to big-endian bytes,
 * is the payload. Success is set only when the wait helper returns false.
 */
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using System;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    public class ULoggerDeactAlarmsThd : ULoggerOpThread
    {
        public ULoggerDeactAlarmsThd(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        private ULoggerDeactAlarmsRequestData RequestData => (ULoggerDeactAlarmsRequestData)requestData;

        protected override Type GetOpRequestDataType()
        {
            return typeof(ULoggerDeactAlarmsRequestData);
        }

        protected override string GetThreadName()
        {
            return "ULoggerDeactAlarms";
        }

        protected override void Body()
        {
            byte[] subAdd = null;
            // Alarm1, Alarm2 and Alarm3 map to sub-addresses whose last byte is 1, 2 and 3; other
            // values throw before anything is sent.
            switch (RequestData.Switch)
            {
                case ULoggerDeactAlarmSwitchEnum.Alarm1: subAdd = new byte[] { 0x0, 0x0, 0x0, 0x1 }; break;
                case ULoggerDeactAlarmSwitchEnum.Alarm2: subAdd = new byte[] { 0x0, 0x0, 0x0, 0x2 }; break;
                case ULoggerDeactAlarmSwitchEnum.Alarm3: subAdd = new byte[] { 0x0, 0x0, 0x0, 0x3 }; break;
                default: throw new InvalidOperationException("ULoggerDeactAlarmsThd.Body: unexpected RequestData.Switch value");
            }
            // Most significant byte first, so the PIN is sent in network byte order as the payload
            // of command 25.
            byte[] PIN = Numerics.GetBytesBigEndian(RequestData.Pin);
            var cmd = CreateCmdForOkResponse(25, subAdd, PIN);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
            {
                return;
            }
            SetOpSuccDone();
        }
    }
}
