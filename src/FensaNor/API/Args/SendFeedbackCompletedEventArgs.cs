namespace FensaNor.API.Args
{
using System;

/// <summary>
/// Result of a feedback send: whether it was cancelled.
/// </summary>
public class SendFeedbackCompletedEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SendFeedbackCompletedEventArgs"/> class.
    /// </summary>
    /// <param name="cancelled">Whether the send was cancelled</param>
    public SendFeedbackCompletedEventArgs(bool cancelled)
    {
        this.Cancelled = cancelled;
    }

    /// <summary>
    /// Gets a value indicating whether the send was cancelled.
    /// </summary>
    public bool Cancelled { get; private set; }
}
}
