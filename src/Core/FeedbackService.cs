/*
 * Builds a feedback report from the caller's fields and machine details, serializes it to JSON,
 * gzips it, and posts it with any attachment files as a multipart form through a
 * WebPageDownloader. The downloader's completion is passed on to callers as SendCompleted. The
 * constructor wires that handler once, so every send and cancel on an instance goes through the
 * same downloader. Separately, form contents are saved to and loaded from a binary value under a
 * current-user registry key as gzipped JSON. The JSON carries a SHA-256 checksum that LoadFormData
 * recomputes and compares before it returns the data.
 */
namespace Core
{
    using FensaNor.API.Args;
    using FensaNor.Data;
    using DMFramework.NetCore.Misc;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;

    internal class FeedbackService
    {
        /// <summary>
        /// Shared by every send and by CancelSendingFeedback; SendFeedback overwrites its Timeout,
        /// Headers and address on each call.
        /// </summary>
        private WebPageDownloader Downloader = new WebPageDownloader();

        private string URL = StringTable.GetString(3269);
        /// <summary>
        /// Never sent; it is only mixed into GetChecksum's input between SystemInformation and
        /// Email, so changing it makes every previously saved form fail LoadFormData's check.
        /// </summary>
        private string Password = StringTable.GetString(3382);
        /// <summary>
        /// Public and read on each registry access, so changing it before a save or load changes
        /// which subkey is used.
        /// </summary>
        public string RegistryKeyName = Application.ProductName;
        private string FormDataFilename = StringTable.GetString(3423);

        public FeedbackService()
        {
            this.Downloader.Completed += new EventHandler<StreamCompletedEventArgs>(this.Downloader_Completed);
        }

        public event EventHandler<SendFeedbackCompletedEventArgs> SendCompleted;

        protected virtual void OnSendCompleted(SendFeedbackCompletedEventArgs e)
        {
            // Copying the delegate to a local first means a handler unsubscribing between the null
            // check and the call cannot cause a null invocation.
            EventHandler<SendFeedbackCompletedEventArgs> eventHandler = this.SendCompleted;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// The upload is asynchronous. The result arrives through SendCompleted.
        /// </summary>
        public void SendFeedback(string additionalData, string email, string message, int type, int bugLevel = 0, List<string> attachments = null, bool sendAnonymousInfo = true)
        {
            // Part names map to streams. The JSON report is added first, then attachments keyed by
            // bare file name, so two attachments with the same name in different folders make Add
            // throw. A missing attachment file throws from FileStream before any upload starts.
            Dictionary<string, Stream> files = new Dictionary<string, Stream>();
            FormFieldSet formFieldSet = new FormFieldSet();
            formFieldSet.MachineName = Environment.MachineName;
            string productName = Application.ProductName;
            string adminSuffix;
            if (!MBBase.IsAdmin())
            {
                adminSuffix = "";
            }
            else
            {
                adminSuffix = StringTable.GetString(2776);
            }
            // The suffix is appended only when MBBase.IsAdmin reports true; otherwise ProductName
            // is unchanged.
            formFieldSet.ProductName = string.Concat(productName, adminSuffix);
            formFieldSet.ProductVersion = Application.ProductVersion;
            formFieldSet.AdditionalData = additionalData;
            formFieldSet.Email = email;
            formFieldSet.Message = message;
            formFieldSet.Type = type.ToString();
            formFieldSet.Data = string.Empty;
            // Starts from a fixed default; the caller's bugLevel replaces it only when type equals
            // the embedded value, so bugLevel is ignored for other types.
            formFieldSet.BugLevel = StringTable.GetString(2779);
            if (type == EmbeddedDataReader.ReadInt32(1812))
            {
                formFieldSet.BugLevel = bugLevel.ToString();
            }
            // When false, LoggedInUser, SystemInfo and FormData keep whatever FormFieldSet
            // initialises them to.
            if (sendAnonymousInfo)
            {
                // LoggedInUser is filled with the display adapter name, or the CPU name when
                // GetDisplayAdapterName falls back to it.
                formFieldSet.LoggedInUser = this.GetDisplayAdapterName();
                formFieldSet.SystemInfo = this.GetSystemInfo();
                formFieldSet.FormData = this.SerializeMemoryStats();
            }
            DateTime utcNow = DateTime.UtcNow;
            // Milliseconds since the Unix epoch in UTC; for example, 1.5 seconds past the epoch
            // gives "1500".
            long milliseconds = (long)(utcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            formFieldSet.Timestamp = milliseconds.ToString();
            string json = JsonConvert.SerializeObject(formFieldSet);
            files.Add(StringTable.GetString(2782), this.GetCompressedStream(json));
            if (attachments != null)
            {
                foreach (string key in attachments)
                {
                    files.Add(Path.GetFileName(key), new FileStream(key, FileMode.Open, FileAccess.Read, FileShare.Read));
                }
            }
            MultipartFormBuilder formBuilder = new MultipartFormBuilder(this.URL, null, files);
            byte[] data = formBuilder.Build();
            // A fixed-length prefix of the built body is copied into a buffer and parsed as ASCII,
            // and ServerResponse turns it into the headers the downloader sends. Array.Copy throws
            // if the body is shorter than the embedded copy length.
            byte[] headerData = new byte[EmbeddedDataReader.ReadInt32(1860)];
            Array.Copy(data, headerData, EmbeddedDataReader.ReadInt32(1864));
            ServerResponse response = new ServerResponse(Encoding.ASCII.GetString(headerData));
            this.Downloader.Timeout = TimeSpan.FromSeconds(EmbeddedDataReader.ReadDouble(1868));
            this.Downloader.Headers = response.Headers;
            this.Downloader.Headers.Add(StringTable.GetString(2817), StringTable.GetString(2872));
            this.Downloader.SetAddress(this.URL);
            string eventName = StringTable.GetString(2879);
            // Returns at once; the outcome arrives only through Downloader_Completed. The boolean
            // is true when the embedded value is nonzero.
            this.Downloader.StartSendFeedbackAsynchronous(eventName, data, EmbeddedDataReader.ReadInt32(1876) != 0);
        }

        private void Downloader_Completed(object sender, StreamCompletedEventArgs e)
        {
            // Logs e.Error whenever the send was not cancelled, including when it is null.
            // SendCompleted is raised in every case.
            if (!e.Cancelled)
            {
                MBBase.Log(StringTable.GetString(2952), new object[]
                {
                    e.Error
                });
            }
            this.OnSendCompleted(new SendFeedbackCompletedEventArgs(e.Cancelled));
        }

        private Stream GetCompressedStream(string data)
        {
            // leaveOpen is true so closing the gzip stream writes its footer without closing the
            // MemoryStream. The rewind lets the caller read from the first compressed byte, and
            // the caller owns the returned stream.
            MemoryStream memoryStream = new MemoryStream();
            GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true);
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            gZipStream.Write(bytes, 0, bytes.Length);
            gZipStream.Close();
            memoryStream.Seek(0L, SeekOrigin.Begin);
            return memoryStream;
        }

        private string DecompressStream(byte[] compressedData)
        {
            GZipStream gZipStream = new GZipStream(new MemoryStream(compressedData), CompressionMode.Decompress);
            try
            {
                // Reads at most 8192 bytes at a time into a one-byte-larger buffer and stops when
                // Read returns 0, which signals the end of the gzip data.
                byte[] buffer = new byte[8193];
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    int count;
                    do
                    {
                        count = gZipStream.Read(buffer, 0, 8192);
                        if (count > 0)
                        {
                            memoryStream.Write(buffer, 0, count);
                        }
                    }
                    while (count > 0);
                    // All output is decoded at once, so a multi-byte UTF-8 character split across
                    // two reads is still decoded correctly.
                    return Encoding.UTF8.GetString(memoryStream.ToArray());
                }
            }
            finally
            {
                if (gZipStream != null)
                {
                    gZipStream.Close();
                }
            }
        }

        public string GetSystemInfo()
        {
            return CPU.Instance.CPUName;
        }

        public string GetDisplayAdapterName()
        {
            // Falls back to the CPU name only when there is no primary screen or device name. If
            // the adapter lookup throws, the failure is logged and an empty string is returned
            // without that fallback.
            if (!(null == Screen.PrimaryScreen))
            {
                if (!(null == Screen.PrimaryScreen.DeviceName))
                {
                    try
                    {
                        return DesktopWindow.GetDisplayAdapterName(Screen.PrimaryScreen.DeviceName);
                    }
                    catch (Exception)
                    {
                        MBBase.Log(StringTable.GetString(3037));
                        return string.Empty;
                    }
                }
            }
            if (!(null == CPU.Instance.CPUName))
            {
                return CPU.Instance.CPUName;
            }
            return string.Empty;
        }

        public string SerializeMemoryStats()
        {
            return JsonConvert.SerializeObject(RAM.GetMemoryStats(), (Formatting)EmbeddedDataReader.ReadInt32(1940));
        }

        internal void SaveFormData(FeedbackFormData formData)
        {
            // The checksum is stored in Password before serializing, so it is saved alongside the
            // data it covers.
            formData.Password = this.GetChecksum(formData);
            string data = JsonConvert.SerializeObject(formData);
            Stream compressedStream = this.GetCompressedStream(data);
            byte[] compressedData = StreamUtils.StreamToByteArray(compressedStream, false);
            this.RegistryWriteBinary(this.FormDataFilename, compressedData);
        }

        internal FeedbackFormData LoadFormData()
        {
            byte[] compressedData = this.RegistryReadBinary(this.FormDataFilename);
            // A missing key yields null from RegistryReadBinary, and a missing value yields an
            // empty array from GetValue's default; both end here as null.
            if (compressedData == null || compressedData.Length == 0)
            {
                return null;
            }
            string json = this.DecompressStream(compressedData);
            FeedbackFormData result = JsonConvert.DeserializeObject<FeedbackFormData>(json);
            string checksum = this.GetChecksum(result);
            // The comparison is ordinal. A changed SystemInformation or Email, or a different
            // Password field in this class, produces a mismatch and null.
            if (string.Equals(checksum, result.Password))
            {
                return result;
            }
            return null;
        }

        private string GetChecksum(FeedbackFormData feedbackFormData)
        {
            // Only SystemInformation and Email are covered, so other saved fields can change
            // without failing the check. Encoding.ASCII turns non-ASCII characters into '?', so
            // inputs that differ only in such characters hash the same.
            string text = string.Concat(
                feedbackFormData.SystemInformation,
                this.Password,
                feedbackFormData.Email);
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            HashAlgorithm hashAlgorithm = SHA256.Create();
            byte[] hash = hashAlgorithm.ComputeHash(bytes);
            StringBuilder stringBuilder = new StringBuilder();
            int index = 0;
            while (index < hash.Length)
            {
                // Each of SHA-256's 32 hash bytes is formatted with the same format string and
                // appended in order.
                stringBuilder.Append(hash[index].ToString(StringTable.GetString(95)));
                index += 1;
            }
            return stringBuilder.ToString();
        }

        private void RegistryWriteBinary(string name, byte[] data)
        {
            // Opens the key writable. If it is absent, the code tries to create it; a creation
            // failure is logged and the write is skipped.
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(string.Concat(StringTable.GetString(3106), this.RegistryKeyName), true);
            if (registryKey == null)
            {
                try
                {
                    registryKey = Registry.CurrentUser.CreateSubKey(string.Concat(StringTable.GetString(3106), this.RegistryKeyName));
                }
                catch
                {
                    MBBase.Log(StringTable.GetString(3137));
                }
            }
            if (registryKey != null)
            {
                try
                {
                    registryKey.SetValue(name, data, RegistryValueKind.Binary);
                }
                catch
                {
                    MBBase.Log(StringTable.GetString(3196));
                }
                finally
                {
                    // Runs whether or not SetValue failed, so the key handle is released on both
                    // paths.
                    registryKey.Close();
                }
            }
        }

        private byte[] RegistryReadBinary(string name)
        {
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(string.Concat(StringTable.GetString(3106), this.RegistryKeyName), false);
            if (registryKey == null)
            {
                return null;
            }
            // The cast throws InvalidCastException if a value of that name exists with a
            // non-binary type.
            byte[] data = (byte[])registryKey.GetValue(name, new byte[0]);
            registryKey.Close();
            return data;
        }

        public void CancelSendingFeedback()
        {
            // A cancellation reported by the downloader reaches callers through
            // Downloader_Completed, which passes e.Cancelled into SendCompleted.
            this.Downloader.CancelSend();
        }
    }
}
