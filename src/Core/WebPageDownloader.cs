using System;
using System.IO;
using System.Net;
using System.Threading;

namespace Core
{
    /// <summary>
    /// Posts data to one address on a thread of its own and reports the result through Completed.
    /// </summary>
    internal class WebPageDownloader : WebClient
    {
        private string address;
        private WebRequest request;
        private bool cancelled;

        public event EventHandler<StreamCompletedEventArgs> Completed;

        public TimeSpan Timeout { get; set; }

        public void SetAddress(string address)
        {
            this.address = address;
        }

        /// <summary>
        /// Starts posting data to the address with Headers and Timeout and returns at once.
        /// Completed is raised once, with the response body, the error, or the cancel mark.
        /// </summary>
        /// <param name="eventName">The name of the thread that sends</param>
        /// <param name="data">The request body</param>
        /// <param name="isBackground">Whether that thread is a background thread, which does not
        /// keep the process alive</param>
        public void StartSendFeedbackAsynchronous(string eventName, byte[] data, bool isBackground)
        {
            Uri uri = new Uri(this.address);
            this.cancelled = false;
            Thread thread = new Thread(() => this.Send(uri, data));
            thread.Name = eventName;
            thread.IsBackground = isBackground;
            thread.Start();
        }

        /// <summary>
        /// Stops the send in flight; its Completed carries CancelledSend.Error.
        /// </summary>
        public void CancelSend()
        {
            this.cancelled = true;
            WebRequest current = this.request;
            if (current != null)
            {
                current.Abort();
            }
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest webRequest = base.GetWebRequest(address);
            webRequest.Timeout = (int)this.Timeout.TotalMilliseconds;
            this.request = webRequest;
            // A cancel that came before the request existed still stops it.
            if (this.cancelled)
            {
                webRequest.Abort();
            }
            return webRequest;
        }

        private void Send(Uri uri, byte[] data)
        {
            StreamCompletedEventArgs e;
            try
            {
                e = new StreamCompletedEventArgs(new MemoryStream(this.UploadData(uri, "POST", data)), false);
            }
            catch (Exception ex)
            {
                e = new StreamCompletedEventArgs(null, this.cancelled ? CancelledSend.Error : ex);
            }
            this.request = null;
            EventHandler<StreamCompletedEventArgs> handler = this.Completed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
