// Stand-in: the real decoder of the library's hidden string and number tables is not part of this
// source, and by the owner's rule none of those values is decoded here. It reads nothing and hands
// back a blank table, so every hidden string reads empty and every hidden number zero.
using System.IO;

namespace Core
{
  internal static class BlobDecoder
  {
    /// <summary>
    /// Longer than every index that StringTable and EmbeddedDataReader read.
    /// </summary>
    private const int TableLength = 4096;

    /// <summary>
    /// Ignores the key and the resource stream (null, as no resource is embedded) and returns a
    /// zero-filled table.
    /// </summary>
    internal static byte[] ReadBlobWithFallback(long key, Stream resource)
    {
      return new byte[TableLength];
    }
  }
}
