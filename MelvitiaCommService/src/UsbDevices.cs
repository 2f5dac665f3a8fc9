/*
 * Scans the USB drivers anew on each call. It returns the FTDI devices first, by serial number,
 * then the USB HID devices, by vendor id, product id and serial number.
 */
using System.Collections.Generic;
using System.Linq;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.ExternalLibrary;
using UsbHid;

namespace Melvitia.CommService
{
    /// <summary>
    /// The FTDI and USB HID devices that the drivers find, as DeviceIdent with their ConnectionIdent.
    /// </summary>
    public static class UsbDevices
    {
        public static List<DeviceIdent> Find()
        {
            var devices = FTDI.GetDeviceSerialNumbers()
                .Select(serialNumber => new DeviceIdent { ConnIdent = new ConnectionIdentFtdid2xx { SerialNumber = serialNumber } }).ToList();
            // The HID vendor and product ids are cast to uint for ConnectionIdentUsbHid.
            devices.AddRange(UsbHidDevice.FindDevices().Select(device => new DeviceIdent
            {
                ConnIdent = new ConnectionIdentUsbHid { VendorIdInt = (uint)device.VendorId, ProductIdInt = (uint)device.ProductId, SerialNumber = device.SerialNumber }
            }));
            return devices;
        }
    }
}
