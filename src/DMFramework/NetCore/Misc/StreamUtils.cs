using System.IO;

namespace DMFramework.NetCore.Misc
{
    internal static class StreamUtils
    {
        /// <summary>
        /// Reads the stream from its current position to its end.
        /// </summary>
        /// <param name="stream">The stream to read</param>
        /// <param name="closeStream">Whether the stream is closed once it has been read</param>
        /// <returns>The bytes read</returns>
        public static byte[] StreamToByteArray(Stream stream, bool closeStream)
        {
            MemoryStream memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            if (closeStream)
            {
                stream.Close();
            }
            return memoryStream.ToArray();
        }
    }
}
