using System;
using System.Net;

namespace Core
{
    /// <summary>
    /// The headers read from a block of "Name: value" lines.
    /// </summary>
    internal class ServerResponse
    {
        public ServerResponse(string text)
        {
            this.Headers = new WebHeaderCollection();
            foreach (string line in text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Lines without a name before a colon are not headers and are skipped.
                int colon = line.IndexOf(':');
                if (colon > 0)
                {
                    this.Headers.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
                }
            }
        }

        public WebHeaderCollection Headers { get; private set; }
    }
}
