using System;

namespace Core
{
    internal static class CancelledSend
    {
        /// <summary>
        /// The one instance that marks a cancelled send.
        /// </summary>
        internal static readonly Exception Error = new OperationCanceledException();
    }
}
