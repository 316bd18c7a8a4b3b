/*
 * Carries bytes sent and total bytes, both fixed at construction and read-only. Nothing checks
 * that one is within the other.
 */
using System;

namespace Core
{
  internal class ProgressEventArgs : EventArgs
  {
    private long bytesSent;
    private long totalBytes;

    public ProgressEventArgs(long bytesSent, long totalBytes)
    {
      this.bytesSent = bytesSent;
      this.totalBytes = totalBytes;
    }

    public long BytesSent => this.bytesSent;

    public long TotalBytes => this.totalBytes;
  }
}
