using System.Diagnostics;
using System.Security.Principal;

namespace DMFramework.NetCore.Misc
{
    /// <summary>
    /// Process checks and the trace log.
    /// </summary>
    internal static class MBBase
    {
        /// <summary>
        /// Whether the process runs as an administrator.
        /// </summary>
        public static bool IsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Writes the formatted line to the trace listeners.
        /// </summary>
        public static void Log(string format, params object[] args)
        {
            Trace.WriteLine(string.Format(format, args));
        }
    }
}
