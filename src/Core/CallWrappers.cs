using System;

namespace Core
{
    internal static class ProbeHolder11
    {
        /// <summary>
        /// The one instance that marks a cancelled send.
        /// </summary>
        internal static readonly Exception PendingException = new OperationCanceledException();
    }
}
