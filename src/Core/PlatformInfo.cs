/*
 * Detects the running Windows version, processor architecture and processor vendor, and reads
 * BIOS, processor and memory details through WMI queries and Win32 calls. The version,
 * architecture and vendor properties keep their result in a static nullable field once one is
 * found, so later reads skip the native and WMI work. The architecture property reads the version
 * property to choose which native system-info call to make. The vendor property parses the
 * processor name returned by the WMI processor query. Failures inside these probes are swallowed
 * and come out as the Unknown member of the relevant enum, or as null or zero from the query
 * methods.
 */
using System;
using System.Linq;
using System.Text;
using System.Management;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Core
{
    /// <summary>
    /// Every member is static, so the cached values are shared across the whole process and there
    /// is no per-instance state.
    /// </summary>
    class PlatformInfo
    {
        /// <summary>
        /// These are compared against the architecture field filled by the native system-info calls
        /// and follow the Win32 PROCESSOR_ARCHITECTURE numbering.
        /// </summary>
        private const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
        private const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;
        private const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;

        /// <summary>
        /// Managed mirror of the Win32 OSVERSIONINFOEX layout; the fields must keep this order and
        /// these sizes for GetVersionEx to fill them correctly.
        /// </summary>
        internal struct OsVersionInfo
        {
            /// <summary>
            /// Must hold the marshaled size of this struct before the call, which is how the native
            /// API tells the extended layout apart from the shorter one.
            /// </summary>
            public int OsVersionInfoSize;
            public int MajorVersion;
            public int MinorVersion;
            public int BuildNumber;
            public int PlatformId;

            /// <summary>
            /// Marshaled as an inline 128-character buffer holding the service pack text, matching
            /// the fixed array in the native struct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string CsdVersion;
            public short ServicePackMajor;
            public short ServicePackMinor;
            public short SuiteMask;
            /// <summary>
            /// Win32 product type: 1 means workstation, 2 domain controller and 3 server; the
            /// version switch treats 2 and 3 alike.
            /// </summary>
            public byte ProductType;
            public byte Reserved;
        }
        [DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
        internal static extern bool GetVersionEx(ref OsVersionInfo versionInfo);
        /// <summary>
        /// Null until a version is matched; it stays null when nothing matches, so detection runs
        /// again on every later read.
        /// </summary>
        private static DetectionCode? currentVersion;
        public static DetectionCode CurrentVersion
        {
            get
            {
                if (!currentVersion.HasValue)
                {
                    try
                    {
                        // The major and minor numbers come from the runtime's OSVersion, while the
                        // service pack text and product type come from the native struct, so both
                        // sources are needed.
                        var osVersion = Environment.OSVersion;
                        OsVersionInfo versionInfo = new OsVersionInfo();
                        // The size has to be set before the call, or GetVersionEx fails and
                        // nothing below runs.
                        versionInfo.OsVersionInfoSize = Marshal.SizeOf(typeof(OsVersionInfo));
                        if (GetVersionEx(ref versionInfo))
                        {
                            var majorVersion = osVersion.Version.Major;
                            var minorVersion = osVersion.Version.Minor;
                            var platform = osVersion.Platform;
                            switch (platform)
                            {
                                case PlatformID.Win32Windows:
                                    // On this platform only major version 4 is classified, split
                                    // by minor version 0, 10 and 90; any other minor leaves the
                                    // cache unset.
                                    if (majorVersion == 4)
                                    {
                                        String csdVersion = versionInfo.CsdVersion;
                                        switch (minorVersion)
                                        {
                                            case 0:
                                                // A service pack string containing either string
                                                // table entry marks the later release within the
                                                // minor-0 family.
                                                if (csdVersion.Contains(StringTable.GetString(1684)) || csdVersion.Contains(StringTable.GetString(1687)))
                                                {
                                                    currentVersion = DetectionCode.Windows95Osr2;
                                                }
                                                else
                                                {
                                                    currentVersion = DetectionCode.Windows95;
                                                }
                                                break;
                                            case 10:
                                                if (csdVersion.Contains(StringTable.GetString(1690)))
                                                {
                                                    currentVersion = DetectionCode.Windows98SecondEdition;
                                                }
                                                else
                                                {
                                                    currentVersion = DetectionCode.Windows98;
                                                }
                                                break;
                                            case 90:
                                                currentVersion = DetectionCode.WindowsMe;
                                                break;
                                        }
                                    }
                                    break;
                                // NT versions split by major version, then by minor version and
                                // product type; a combination with no case, such as major 6 minor
                                // 3, leaves the cache null and the getter returns Unknown.
                                case PlatformID.Win32NT:
                                    byte productType = versionInfo.ProductType;
                                    switch (majorVersion)
                                    {
                                        case 3:
                                            currentVersion = DetectionCode.WindowsNT351;
                                            break;
                                        case 4:
                                            // Product type 1 selects the workstation member and 2
                                            // or 3 the server member; any other value leaves the
                                            // cache unset.
                                            switch (productType)
                                            {
                                                case 1:
                                                    currentVersion = DetectionCode.WindowsNT4Workstation;
                                                    break;
                                                case 2:
                                                case 3:
                                                    currentVersion = DetectionCode.WindowsNT4Server;
                                                    break;
                                            }
                                            break;
                                        case 5:
                                            switch (minorVersion)
                                            {
                                                case 0:
                                                    currentVersion = DetectionCode.Windows2000;
                                                    break;
                                                case 1:
                                                    currentVersion = DetectionCode.WindowsXP;
                                                    break;
                                                case 2:
                                                    // Major 5 minor 2 is shared by a workstation and a
                                                    // server edition, so the product type picks between
                                                    // them.
                                                    switch (productType)
                                                    {
                                                        case 1:
                                                            currentVersion = DetectionCode.WindowsXP64;
                                                            break;
                                                        case 2:
                                                        case 3:
                                                            currentVersion = DetectionCode.WindowsServer2003;
                                                            break;
                                                    }
                                                    break;
                                            }
                                            break;
                                        case 6:
                                            switch (minorVersion)
                                            {
                                                case 0:
                                                    // For example, major 6 minor 0 with product type 1
                                                    // yields WindowsVista, and with type 3 it yields
                                                    // WindowsServer2008.
                                                    switch (productType)
                                                    {
                                                        case 1:
                                                            currentVersion = DetectionCode.WindowsVista;
                                                            break;
                                                        case 2:
                                                        case 3:
                                                            currentVersion = DetectionCode.WindowsServer2008;
                                                            break;
                                                    }
                                                    break;
                                                case 1:
                                                    switch (productType)
                                                    {
                                                        case 1:
                                                            currentVersion = DetectionCode.Windows7;
                                                            break;
                                                        case 2:
                                                        case 3:
                                                            currentVersion = DetectionCode.WindowsServer2008R2;
                                                            break;
                                                    }
                                                    break;
                                                case 2:
                                                    switch (productType)
                                                    {
                                                        case 1:
                                                            currentVersion = DetectionCode.Windows8;
                                                            break;
                                                        case 2:
                                                        case 3:
                                                            currentVersion = DetectionCode.WindowsServer2012;
                                                            break;
                                                    }
                                                    break;
                                            }
                                            break;
                                    }
                                    break;

                            }
                        }
                    }
                    catch
                    {

                    }
                }
                // Unknown is returned without being cached, so a later read repeats the detection.
                if (!currentVersion.HasValue)
                {
                    return DetectionCode.Unknown;
                }
                else
                {
                    return currentVersion.Value;
                }
            }
        }
        /// <summary>
        /// Null until the native call has run and its value has been classified.
        /// </summary>
        private static Architecture? processorArchitecture;
        public static Architecture ProcessorArchitecture
        {
            get
            {
                if (!processorArchitecture.HasValue)
                {
                    try
                    {
                        NativeMethods.NativeSystemInfo systemInfo = new NativeMethods.NativeSystemInfo();
                        // Relies on DetectionCode values being ordered by release.
                        // GetNativeSystemInfo reports the machine's own architecture even to a
                        // 32-bit process on a 64-bit system, while GetSystemInfo reports the
                        // calling process's view.
                        if (CurrentVersion >= DetectionCode.WindowsXP)
                        {
                            NativeMethods.GetNativeSystemInfo(ref systemInfo);
                        }
                        else
                        {
                            NativeMethods.GetSystemInfo(ref systemInfo);
                        }
                        // Both 64-bit codes map to X64. A value outside the three constants is
                        // cached as Unknown and is not retried.
                        switch (systemInfo.processorArchitecture)
                        {
                            case PROCESSOR_ARCHITECTURE_AMD64:
                            case PROCESSOR_ARCHITECTURE_IA64:
                                processorArchitecture = Architecture.X64;
                                break;
                            case PROCESSOR_ARCHITECTURE_INTEL:
                                processorArchitecture = Architecture.X86;
                                break;
                            default:
                                processorArchitecture = Architecture.Unknown;
                                break;
                        }
                    }
                    catch
                    {
                        
                    }
                }
                // This is reached with no value only when the native call threw; that failure is
                // not cached.
                if (!processorArchitecture.HasValue)
                {
                    return Architecture.Unknown;
                }
                else
                {
                    return processorArchitecture.Value;
                }
            }
        }
        /// <summary>
        /// Unlike the other two caches, this one is assigned on the first read in every path,
        /// including failure, so later reads reuse that result.
        /// </summary>
        private static VirtualMachineKind? vendor;
        public static VirtualMachineKind Vendor
        {
            get
            {
                if (!vendor.HasValue)
                {
                    try
                    {
                        // The processor's name is matched against vendor names without regard to
                        // case.
                        var processorName = GetProcessorName();
                        if (processorName != null)
                        {
                            processorName = processorName.ToLower();
                            // The checks run in this order and the first substring found wins, so
                            // a name containing two vendor substrings gets the earlier one in the
                            // list.
                            if (processorName.Contains("intel"))
                                vendor = VirtualMachineKind.Intel;
                            else if (processorName.Contains("amd"))
                                vendor = VirtualMachineKind.Amd;
                            else if (processorName.Contains("ati"))
                                vendor = VirtualMachineKind.Ati;
                            else if (processorName.Contains("nvidia"))
                                vendor = VirtualMachineKind.Nvidia;
                            else
                                vendor = VirtualMachineKind.Unknown;
                        }
                        else
                        {
                            vendor = VirtualMachineKind.Unknown;
                        }
                    }
                    catch
                    {
                        vendor = VirtualMachineKind.Unknown;
                    }
                }
                // Every path above assigns the field, so it holds a value here.
                return vendor.Value;
            }
        }

        public static bool IsKnownVendor
        {
            get
            {
                // Depends on the enum's underlying order: this is true only for members whose
                // value is greater than Unknown's.
                return Vendor > VirtualMachineKind.Unknown;
            }
        }

        /// <summary>
        /// Returns, as text, the property named by string table entry 1847 from the first BIOS
        /// object that yields it. An object whose read throws, for example on a missing or null
        /// property, is skipped, and null is returned when none succeeds. Errors from the query
        /// itself are not caught and reach the caller.
        /// </summary>
        public static String GetBiosId()
        {
            using (var searcher = new ManagementObjectSearcher("", "select * from Win32_BIOS"))
            using (var collection = searcher.Get())
            using (var enumerator = collection.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // Returning from inside the loop still leaves through the using blocks, which
                    // dispose the enumerator, the collection and the searcher.
                    ManagementObject managementObject = (ManagementObject)enumerator.Current;
                    try
                    {
                        String biosId = managementObject[StringTable.GetString(1847)].ToString();
                        return biosId;
                    }
                    catch
                    {
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Works like the BIOS lookup with string table entry 1941 on the processor class. The
        /// Vendor property calls this inside its try, so its catch absorbs query errors that escape
        /// from here.
        /// </summary>
        public static String GetProcessorName()
        {
            using (var searcher = new ManagementObjectSearcher("", "select * from Win32_processor"))
            using (var collection = searcher.Get())
            using (var enumerator = collection.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ManagementObject managementObject = (ManagementObject)enumerator.Current;
                    try
                    {
                        String processorName = managementObject[StringTable.GetString(1941)].ToString();
                        return processorName;
                    }
                    catch
                    {
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sums the Capacity of every physical memory module reported by WMI. If that total is
        /// zero, it falls back to GlobalMemoryStatusEx and returns its total physical memory, or 0
        /// if that call fails.
        /// </summary>
        public static ulong GetTotalMemory()
        {
            ulong totalMemory = 0;
            // get memory size
            try
            {
                // A failure of the query itself is swallowed and leaves the running total as it
                // stood, possibly zero, which triggers the fallback below.
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory"))
                using (var collection = searcher.Get())
                foreach (ManagementObject memory in collection)
                using (memory)
                {
                    try
                    {
                        // Capacity is read as text and parsed, so a module with a missing or
                        // unparsable value throws and is skipped. For example, two modules of
                        // 4294967296 bytes each sum to 8589934592.
                        totalMemory += Convert.ToUInt64(memory["Capacity"].ToString());
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            // windows api
            if (totalMemory == 0)
            {
                // dwLength must hold the struct size before GlobalMemoryStatusEx is called, or the
                // call fails and the method returns 0.
                var memoryStatus = new NativeMethods.MemoryStatus();
                memoryStatus.dwLength = (uint)Marshal.SizeOf(typeof(NativeMethods.MemoryStatus));
                if (NativeMethods.GlobalMemoryStatusEx(ref memoryStatus))
                {
                    return memoryStatus.ullTotalPhys;
                }
                else
                {
                    return 0;
                }
            }
            return totalMemory;
        }

    }
}
