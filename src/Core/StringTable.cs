/*
 * Loads a byte blob once from a manifest resource of the running assembly and returns strings
 * stored in it at byte offsets. Each string is preceded by a length prefix of one, two or four
 * bytes, the same scheme that EmbeddedDataReader uses.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Core
{
  internal class StringTable
  {
    internal static readonly byte[] Data;

    static StringTable()
    {
      if (StringTable.Data != null)
        return;
      string encodedName = "RE1GZWVkYmFjayQ=";
      byte[] bytes = Convert.FromBase64String(encodedName);
      string resourceName = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
      Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
      StringTable.Data = BlobDecoder.ReadBlobWithFallback(97L, manifestResourceStream);
    }

    internal static string GetString(int index)
    {
      int count;
      if ((StringTable.Data[index] & 128) == 0)
      {
        count = StringTable.Data[index];
        ++index;
      }
      else if ((StringTable.Data[index] & 64) == 0)
      {
        count = (StringTable.Data[index] & -129) << 8 | StringTable.Data[index + 1];
        index += 2;
      }
      else
      {
        count = (StringTable.Data[index] & -193) << 24 | StringTable.Data[index + 1] << 16 | StringTable.Data[index + 2] << 8 | StringTable.Data[index + 3];
        index += 4;
      }
      // The length counts bytes, not characters, and the bytes are decoded as UTF-16
      // little-endian, so 10 bytes give 5 characters. A zero length gives an empty string.
      // Interning makes repeated lookups of the same text return one shared instance.
      return count < 1 ? string.Empty : string.Intern(Encoding.Unicode.GetString(StringTable.Data, index, count));
    }
  }
}
