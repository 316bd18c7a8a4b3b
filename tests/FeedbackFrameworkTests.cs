using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using FensaNor.API;
using FensaNor.Data;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BackEnd.Tests
{
    public class FeedbackFrameworkTests
    {
        /// <summary>
        /// Under Mono the registry lives in the home folder, so what a test saves is removed.
        /// </summary>
        private static void ClearSavedForm()
        {
            Registry.CurrentUser.DeleteSubKeyTree(new Core.FeedbackService().RegistryKeyName, false);
        }

        [Fact]
        public void SaveFormThenLoadFormGivesBackEveryField()
        {
            var framework = new FeedbackFramework();
            var saved = new FeedbackFormData
            {
                SystemInformation = "system",
                Email = "user@example.org",
                UserName = "user",
                Description = "Grüße: it broke",
                ReportType = (int)FeedbackTypes.BugReport,
                AppRating = 4,
                Files = new List<string> { "a.txt", "b.log" },
                SendAnonymousInfo = true,
            };
            try
            {
                framework.SaveForm(saved);
                FeedbackFormData loaded = framework.LoadForm();

                Assert.Equal(saved.Password, loaded.Password);
                Assert.Equal(saved.SystemInformation, loaded.SystemInformation);
                Assert.Equal(saved.Email, loaded.Email);
                Assert.Equal(saved.UserName, loaded.UserName);
                Assert.Equal(saved.Description, loaded.Description);
                Assert.Equal(saved.ReportType, loaded.ReportType);
                Assert.Equal(saved.AppRating, loaded.AppRating);
                Assert.Equal(saved.Files, loaded.Files);
                Assert.True(loaded.SendAnonymousInfo);
            }
            finally
            {
                ClearSavedForm();
            }
        }

        [Fact]
        public void LoadFormWithNothingSavedGivesNull()
        {
            ClearSavedForm();
            Assert.Null(new FeedbackFramework().LoadForm());
        }

        [Fact]
        public void LoadFormRejectsASavedFormWhoseChecksumNoLongerFits()
        {
            var framework = new FeedbackFramework();
            framework.SaveForm(new FeedbackFormData { Email = "user@example.org" });
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(new Core.FeedbackService().RegistryKeyName, true))
                {
                    string name = key.GetValueNames()[0];
                    string json;
                    using (var gzip = new GZipStream(new MemoryStream((byte[])key.GetValue(name)), CompressionMode.Decompress))
                    {
                        json = new StreamReader(gzip).ReadToEnd();
                    }
                    var tampered = new MemoryStream();
                    using (var gzip = new GZipStream(tampered, CompressionMode.Compress))
                    {
                        byte[] bytes = Encoding.ASCII.GetBytes(json.Replace("user@example.org", "other@example.org"));
                        gzip.Write(bytes, 0, bytes.Length);
                    }
                    key.SetValue(name, tampered.ToArray(), RegistryValueKind.Binary);
                }

                Assert.Null(framework.LoadForm());
            }
            finally
            {
                ClearSavedForm();
            }
        }

        [Fact]
        public void LoadPreferencesGivesThisMachinesMemory()
        {
            JObject memory = JObject.Parse(new FeedbackFramework().LoadPreferences());

            ulong total = (ulong)memory["TotalPhysicalMemory"];
            Assert.True(total > 0);
            Assert.True((ulong)memory["AvailablePhysicalMemory"] <= total);
        }
    }
}
