using Core;

namespace DMFramework.NetCore.Misc
{
    /// <summary>
    /// This machine's processor.
    /// </summary>
    internal class CPU
    {
        public static readonly CPU Instance = new CPU();

        private CPU()
        {
            try
            {
                this.CPUName = PlatformInfo.GetProcessorName();
            }
            catch
            {
                // A failing query leaves the name null.
            }
        }

        /// <summary>
        /// The text that the first processor object gives, or null when there is none.
        /// </summary>
        public string CPUName { get; private set; }
    }
}
