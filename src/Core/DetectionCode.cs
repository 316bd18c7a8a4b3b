namespace Core
{
    /// <summary>
    /// Windows releases in release order. The step codes carry their numbers, so Step00 is
    /// Unknown and Step09 to Step17 are Windows 2000 to Windows 8.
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
        Step00 = 0,
        Step09 = 9,
        Step10 = 10,
        Step11 = 11,
        Step12 = 12,
        Step13 = 13,
        Step14 = 14,
        Step15 = 15,
        Step16 = 16,
        Step17 = 17,
    }
}
