using System;
using System.IO;

namespace Core
{
  internal class StreamCompletedEventArgs : EventArgs
  {
    private bool cancelled;
    private Exception error;
    private Stream content;

    public StreamCompletedEventArgs(Stream content, bool cancelled)
    {
      this.content = content;
      this.cancelled = cancelled;
    }

    /// <summary>
    /// Cancelled is true only when error is the same reference as CancelledSend.Error.
    /// </summary>
    public StreamCompletedEventArgs(Stream content, Exception error)
      : this(content, error == CancelledSend.Error)
    {
      this.error = error;
    }

    public bool Cancelled => this.cancelled;

    public Exception Error => this.error;

    public Stream Content => this.content;
  }
}
