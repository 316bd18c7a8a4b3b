namespace Core
{
    /// <summary>
    /// Unknown must stay first: PlatformInfo.IsKnownVendor counts every later value.
    /// </summary>
    internal enum VirtualMachineKind
    {
        Unknown,
        Intel,
        Amd,
        Ati,
        Nvidia,
    }
}
