using System.Collections.Generic;
using System.IO;
using System.Text;
using Core;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The upload body that SendReport builds from its attachments.
    /// </summary>
    public class MultipartFormBuilderTests
    {
        /// <summary>
        /// A seekable stream that, as Stream allows, gives back fewer bytes than asked for.
        /// </summary>
        private class ShortReadStream : MemoryStream
        {
            public ShortReadStream(byte[] buffer) : base(buffer) { }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return base.Read(buffer, offset, System.Math.Min(count, 3));
            }
        }

        [Fact]
        public void BuildWritesTheWholeFileWhenAReadGivesBackLess()
        {
            string content = "first line\nsecond line\n";
            var files = new Dictionary<string, Stream> { { "a.txt", new ShortReadStream(Encoding.ASCII.GetBytes(content)) } };

            byte[] body = new MultipartFormBuilder("boundary", null, files).Build();

            Assert.Contains(content, Encoding.ASCII.GetString(body));
        }
    }
}
