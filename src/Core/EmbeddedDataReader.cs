/*
 * Loads a byte blob once, in the static constructor, from a manifest resource of the running
 * assembly, then reads fixed-width numbers and length-prefixed byte runs out of it by byte offset.
 * BlobDecoder.ReadBlobWithFallback turns the resource stream into the array, and every reader
 * indexes into that one shared array. The BitConverter reads use the machine's byte order. The
 * length prefix in CopyPrefixedBytes is read high byte first.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Core
{
  internal class EmbeddedDataReader
  {
    internal static readonly byte[] Data;
    internal readonly int Version;

    static EmbeddedDataReader()
    {
      if (EmbeddedDataReader.Data != null)
        return;
      string encodedName = "RE1GZWVkYmFjayU=";
      byte[] bytes = Convert.FromBase64String(encodedName);
      string resourceName = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
      // The resource name is stored Base64-encoded and decoded back to UTF-8 text before the
      // lookup.
      Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
      EmbeddedDataReader.Data = BlobDecoder.ReadBlobWithFallback(97L, manifestResourceStream);
    }

    internal static int ReadInt32(
      int index)
    {
      return BitConverter.ToInt32(EmbeddedDataReader.Data, index);
    }

    internal static long ReadInt64(int index)
    {
      return BitConverter.ToInt64(EmbeddedDataReader.Data, index);
    }

    internal static float ReadSingle(
      int index)
    {
      return BitConverter.ToSingle(EmbeddedDataReader.Data, index);
    }

    internal static double ReadDouble(int index)
    {
      return BitConverter.ToDouble(EmbeddedDataReader.Data, index);
    }

    internal static void CopyPrefixedBytes(
      Array destination,
      int index)
    {
      int count;
      // The top bits of the first byte choose the prefix width. If the top bit is clear, one byte
      // gives a length of 0 to 127. If the bits are 10, two bytes give 14 bits; for example, 0x81
      // 0x02 gives (0x01 << 8) | 0x02 = 258, and the data starts at index + 2. If the bits are 11,
      // four bytes give 30 bits. The masks -129 and -193 clear those marker bits.
      if ((EmbeddedDataReader.Data[index] & 128) == 0)
      {
        count = EmbeddedDataReader.Data[index];
        ++index;
      }
      else if ((EmbeddedDataReader.Data[index] & 64) == 0)
      {
        count = (EmbeddedDataReader.Data[index] & -129) << 8 | EmbeddedDataReader.Data[index + 1];
        index += 2;
      }
      else
      {
        count = (EmbeddedDataReader.Data[index] & -193) << 24 | EmbeddedDataReader.Data[index + 1] << 16 | EmbeddedDataReader.Data[index + 2] << 8 | EmbeddedDataReader.Data[index + 3];
        index += 4;
      }
      // A zero length copies nothing and leaves the destination as it was.
      if (count < 1)
        return;
      // Destination must be a primitive array holding at least count bytes. The copy always starts
      // at its offset 0.
      Buffer.BlockCopy(EmbeddedDataReader.Data, index, destination, 0, count);
    }
  }
}
