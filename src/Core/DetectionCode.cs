namespace Core
{
    /// <summary>
    /// Windows releases in release order.
    /// </summary>
    internal enum DetectionCode
    {
        Unknown,
        Windows95,
        Windows95Osr2,
        Windows98,
        Windows98SecondEdition,
        WindowsMe,
        WindowsNT351,
        WindowsNT4Workstation,
        WindowsNT4Server,
        Windows2000,
        WindowsXP,
        WindowsXP64,
        WindowsServer2003,
        WindowsVista,
        WindowsServer2008,
        Windows7,
        WindowsServer2008R2,
        Windows8,
        WindowsServer2012,
    }
}
