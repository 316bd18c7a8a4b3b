using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Core;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The downloader that SendReport and CancelSendingFeedback rest on, against a listener on
    /// this machine.
    /// </summary>
    public class WebPageDownloaderTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string address;
        private readonly WebPageDownloader downloader = new WebPageDownloader();
        private readonly ManualResetEvent completed = new ManualResetEvent(false);
        private StreamCompletedEventArgs result;

        public WebPageDownloaderTests()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            this.address = "http://127.0.0.1:" + ((IPEndPoint)socket.LocalEndpoint).Port + "/";
            socket.Stop();
            this.listener.Prefixes.Add(this.address);
            this.listener.Start();
            this.downloader.Timeout = TimeSpan.FromSeconds(20);
            this.downloader.Headers = new ServerResponse("X-Feedback: one\r\n").Headers;
            this.downloader.SetAddress(this.address);
            this.downloader.Completed += (sender, e) =>
            {
                this.result = e;
                this.completed.Set();
            };
        }

        public void Dispose()
        {
            this.listener.Close();
        }

        [Fact]
        public void SendPostsBodyAndHeadersAndCompletesWithTheResponse()
        {
            this.downloader.StartSendFeedbackAsynchronous("send", Encoding.ASCII.GetBytes("body"), true);
            HttpListenerContext context = this.listener.GetContext();
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            byte[] reply = Encoding.ASCII.GetBytes("thanks");
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();

            Assert.True(this.completed.WaitOne(20000));
            Assert.Equal("POST", context.Request.HttpMethod);
            Assert.Equal("body", body);
            Assert.Equal("one", context.Request.Headers["X-Feedback"]);
            Assert.False(this.result.Cancelled);
            Assert.Null(this.result.Error);
            Assert.Equal("thanks", new StreamReader(this.result.Content).ReadToEnd());
        }

        [Fact]
        public void CancelSendOnAHeldSendCompletesCancelled()
        {
            this.downloader.StartSendFeedbackAsynchronous("send", Encoding.ASCII.GetBytes("body"), true);
            this.listener.GetContext();
            this.downloader.CancelSend();

            Assert.True(this.completed.WaitOne(20000));
            Assert.True(this.result.Cancelled);
        }
    }
}
