using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZalroDex.Utility
{
    /// <summary>
    /// The displays attached to the desktop, as Windows enumerates them: screen number n (1-based)
    /// is the n-th attached display.
    /// </summary>
    public class DisplayConfiguration
    {
        private const int DisplayDeviceAttachedToDesktop = 0x1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        /// <summary>
        /// Device name (such as \\.\DISPLAY1) → description of the monitor on it (the adapter's
        /// when no monitor is reported), in enumeration order.
        /// </summary>
        public Dictionary<string, string> GetScreenDevices()
        {
            var devices = new Dictionary<string, string>();
            foreach (var adapter in AttachedDisplays())
            {
                var monitor = NewDisplayDevice();
                devices[adapter.DeviceName] = EnumDisplayDevices(adapter.DeviceName, 0, ref monitor, 0)
                    ? monitor.DeviceString
                    : adapter.DeviceString;
            }

            return devices;
        }

        /// <summary>
        /// The device name of screen number screenNumber (1-based), or an empty string when there
        /// is no such screen.
        /// </summary>
        public static string GetDeviceName(int screenNumber)
        {
            var displays = AttachedDisplays();
            return screenNumber >= 1 && screenNumber <= displays.Count ? displays[screenNumber - 1].DeviceName : string.Empty;
        }

        private static List<DISPLAY_DEVICE> AttachedDisplays()
        {
            var displays = new List<DISPLAY_DEVICE>();
            var device = NewDisplayDevice();
            for (uint i = 0; EnumDisplayDevices(null, i, ref device, 0); i++)
            {
                if ((device.StateFlags & DisplayDeviceAttachedToDesktop) != 0)
                {
                    displays.Add(device);
                }
                device = NewDisplayDevice();
            }

            return displays;
        }

        private static DISPLAY_DEVICE NewDisplayDevice()
        {
            var device = new DISPLAY_DEVICE();
            device.cb = Marshal.SizeOf(device);
            return device;
        }
    }
}
