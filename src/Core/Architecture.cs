namespace Core
{
    internal enum Architecture
    {
        Unknown,
        X86,
        X64,
    }
}
