using Microsoft.VisualBasic.Devices;

namespace DMFramework.NetCore.Misc
{
    /// <summary>
    /// This machine's memory figures, in bytes.
    /// </summary>
    internal class RAM
    {
        public ulong TotalPhysicalMemory { get; private set; }

        public ulong AvailablePhysicalMemory { get; private set; }

        public ulong TotalVirtualMemory { get; private set; }

        public ulong AvailableVirtualMemory { get; private set; }

        public static RAM GetMemoryStats()
        {
            ComputerInfo computerInfo = new ComputerInfo();
            return new RAM
            {
                TotalPhysicalMemory = computerInfo.TotalPhysicalMemory,
                AvailablePhysicalMemory = computerInfo.AvailablePhysicalMemory,
                TotalVirtualMemory = computerInfo.TotalVirtualMemory,
                AvailableVirtualMemory = computerInfo.AvailableVirtualMemory,
            };
        }
    }
}
