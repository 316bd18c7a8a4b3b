using System.Runtime.InteropServices;

namespace DMFramework.NetCore.Misc
{
    internal static class DesktopWindow
    {
        /// <summary>
        /// Laid out as the native display device record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DisplayDevice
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

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool EnumDisplayDevices(string device, uint devNum, ref DisplayDevice displayDevice, uint flags);

        /// <summary>
        /// The name of the display adapter that drives the screen device, or an empty string when
        /// no adapter has that device name.
        /// </summary>
        public static string GetDisplayAdapterName(string deviceName)
        {
            DisplayDevice displayDevice = new DisplayDevice();
            displayDevice.cb = Marshal.SizeOf(typeof(DisplayDevice));
            for (uint index = 0; EnumDisplayDevices(null, index, ref displayDevice, 0); index++)
            {
                if (displayDevice.DeviceName == deviceName)
                {
                    return displayDevice.DeviceString;
                }
            }
            return string.Empty;
        }
    }
}
