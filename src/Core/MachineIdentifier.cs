using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
namespace Core
{
    /// <summary>
    /// Keeps one identifier per user and product, so every caller in the process gets the same
    /// value. Each copy is stored in a shared file and in the current user's registry, with a hash
    /// checksum appended, and one copy can restore the other.
    /// </summary>
    internal class MachineIdentifier
    {
        private const string SidFileName = "SID.info";
        private const string SidValueName = "SID";
        private static string productName = Holder30.Invoke();
        private static string vendorName = ProbeHolder56.Invoke();
        private static object syncRoot = ProbeHolder75.Invoke();
        private static string cachedSid = EmptyText.Value;
        /// <summary>
        /// Built on first read under the lock and cached, so two threads can't each create and
        /// write a different new identifier. The cache is only reused once it is non-empty, so a
        /// failed build is retried on the next read.
        /// </summary>
        public static string Sid
        {
            get {
                object lockObject = null;
                bool lockTaken = EmbeddedDataReader.ReadInt32(596) != 0;
                try {
                    // lockTaken is passed by reference, so the finally block releases the monitor
                    // only if it was really entered.
                    MonitorGate.Invoke(lockObject = syncRoot, ref lockTaken);
                    if (!Holder14.Invoke(cachedSid)) {
                        return cachedSid;
                    }
                    cachedSid = LoadOrCreateSid();
                    return cachedSid;
                } finally {
                    if (lockTaken) {
                        MonitorRelease.Invoke(lockObject);
                    }
                }
            }
        }
        private static string GetSidFilePath()
        {
            string folder = PathJoiner.Invoke(FolderLocator.Invoke((Environment.SpecialFolder)EmbeddedDataReader.ReadInt32(600)), ProbeHolder19.Invoke(vendorName, productName, StringTable.GetString(1003)));
            if (!Holder21.Invoke(folder)) {
                try {
                    DirectoryInfo created = DirectoryCreator.Invoke(folder);
                } catch {
                    ErrorReporter.Invoke(StringTable.GetString(1008));
                }
            }
            string path = PathJoiner.Invoke(folder, StringTable.GetString(1061));
            return path;
        }
        /// <summary>
        /// When neither copy exists, a new identifier is created. When both copies match and pass
        /// the checksum, the stored value is returned. When they differ, a valid file copy wins and
        /// is written back to the registry. Otherwise a valid registry copy is written back to the
        /// file. If neither is valid, both are replaced by a new identifier.
        /// </summary>
        private static string LoadOrCreateSid()
        {
            string sid = string.Empty;
            if (!HasStoredSid()) {
                sid = CreateSid();
            } else {
                string fileSid = ReadSidFromFile();
                string registrySid = ReadSidFromRegistry();
                // Copies that match but fail the checksum are replaced, because neither can be
                // used to restore the other.
                if (Holder48.Invoke(fileSid, registrySid)) {
                    if (IsValidSid(fileSid)) {
                        return ExtractSid(fileSid);
                    }
                    sid = CreateSid();
                } else {
                    if (IsValidSid(fileSid)) {
                        string restored = ExtractSid(fileSid);
                        WriteSidToRegistry(restored);
                        return restored;
                    }
                    if (IsValidSid(registrySid)) {
                        string restored = ExtractSid(registrySid);
                        WriteSidToFile(restored);
                        return restored;
                    }
                    sid = CreateSid();
                }
            }
            return sid;
        }
        /// <summary>
        /// Writes to both stores so the next run finds matching copies. A write failure is only
        /// reported and the identifier is still returned, so it may differ between runs.
        /// </summary>
        private static string CreateSid()
        {
            string sid = GuidFactory.Invoke().ToString();
            WriteSidToFile(sid);
            WriteSidToRegistry(sid);
            return sid;
        }
        private static bool HasStoredSid()
        {
            string path = GetSidFilePath();
            // Either store being present counts as stored, so a single lost copy is restored and
            // not regenerated.
            if (FileCheck.Invoke(path) || !Holder14.Invoke(ReadSidFromRegistry())) {
                return EmbeddedDataReader.ReadInt32(604) != 0;
            }
            return EmbeddedDataReader.ReadInt32(608) != 0;
        }
        private static string ReadSidFromFile()
        {
            string sid = EmptyText.Value;
            string path = GetSidFilePath();
            try {
                byte[] data = FileReader.Invoke(path);
                sid = BytesDecoder.Call(EncodingProvider.Invoke(), data);
            } catch {
                ErrorReporter.Invoke(StringTable.GetString(1078));
            }
            return sid;
        }
        private static string ReadSidFromRegistry()
        {
            // Every failure yields the empty text, which IsValidSid rejects, so the caller falls
            // through to the other copy or to a new identifier.
            string sid = EmptyText.Value;
            RegistryKey key = NullRegistryKey.Value;
            try {
                key = Holder66.Call(Registry.CurrentUser, KeyPathBuilder.Invoke(StringTable.GetString(1115), productName), EmbeddedDataReader.ReadInt32(612) != 0);
                if (key == null) {
                    key = Onyx.Call(Registry.CurrentUser, KeyPathBuilder.Invoke(StringTable.GetString(1115), productName));
                }
                if (key != null) {
                    // A missing value returns early, so a key without the value reads as no
                    // identifier.
                    if (!Holder47.Call(key).Contains(StringTable.GetString(1140))) {
                        return EmptyText.Value;
                    }
                    object value = ProbeHolder40.Call(key, StringTable.GetString(1140));
                    if (value != null) {
                        try {
                            byte[] data = ByteArrayCast.Convert(value);
                            sid = BytesDecoder.Call(EncodingProvider.Invoke(), data);
                        } catch {
                            return EmptyText.Value;
                        }
                    }
                }
            } catch {
            } finally {
                if (key != null) {
                    ProbeHolder12.Call(key);
                }
            }
            return sid;
        }
        /// <summary>
        /// A stored value is the identifier followed by the hex hash of its text. The checksum part
        /// is split off, the hash is rebuilt from the identifier part, and the two must match for
        /// the value to be valid. Empty or too-short input never reaches the hashing step.
        /// </summary>
        private static bool IsValidSid(string value)
        {
            if (Holder14.Invoke(value)) {
                return EmbeddedDataReader.ReadInt32(616) != 0;
            }
            if (TextLength.Call(value) <= EmbeddedDataReader.ReadInt32(620)) {
                return EmbeddedDataReader.ReadInt32(624) != 0;
            }
            string payload = TextSlicer.Call(value, EmbeddedDataReader.ReadInt32(628), TextLength.Call(value) - EmbeddedDataReader.ReadInt32(632));
            string checksum = TextHead.Call(value, TextLength.Call(value) - EmbeddedDataReader.ReadInt32(636));
            byte[] bytes = ProbeHolder47.Call(EncodingProvider.Invoke(), Utf8Decoder.Invoke(payload, StringTable.GetString(1147)));
            HashAlgorithm algorithm = ProbeHolder71.Invoke();
            byte[] hash = ProbeHolder35.Call(algorithm, bytes);
            StringBuilder builder = BuilderFactory.Invoke();
            for (int index = EmbeddedDataReader.ReadInt32(640); index < ArrayLength.Count(hash); index += EmbeddedDataReader.ReadInt32(644)) {
                BuilderAppender.Call(builder, Holder44.Invoke(ref hash[index], StringTable.GetString(95)));
            }
            if (Holder50.Invoke(checksum, ProbeHolder65.Call(builder))) {
                return EmbeddedDataReader.ReadInt32(648) != 0;
            }
            return EmbeddedDataReader.ReadInt32(652) != 0;
        }
        /// <summary>
        /// Strips the appended checksum using the same split as IsValidSid, so only values that
        /// passed that check should be passed in.
        /// </summary>
        private static string ExtractSid(string value)
        {
            return TextSlicer.Call(value, EmbeddedDataReader.ReadInt32(656), TextLength.Call(value) - EmbeddedDataReader.ReadInt32(660));
        }
        /// <summary>
        /// Each hash byte is formatted and appended in order. The result must match what IsValidSid
        /// rebuilds, so the hash, encoding and format must stay the same in both methods.
        /// </summary>
        private static string SignSid(string value)
        {
            string signed = EmptyText.Value;
            byte[] bytes = ProbeHolder47.Call(EncodingProvider.Invoke(), Utf8Decoder.Invoke(value, StringTable.GetString(1147)));
            HashAlgorithm algorithm = ProbeHolder71.Invoke();
            byte[] hash = ProbeHolder35.Call(algorithm, bytes);
            StringBuilder builder = BuilderFactory.Invoke();
            for (int index = EmbeddedDataReader.ReadInt32(664); index < ArrayLength.Count(hash); index += EmbeddedDataReader.ReadInt32(668)) {
                BuilderAppender.Call(builder, Holder44.Invoke(ref hash[index], StringTable.GetString(95)));
            }
            signed = Utf8Decoder.Invoke(value, ProbeHolder65.Call(builder));
            return signed;
        }
        private static void WriteSidToFile(string value)
        {
            try {
                string signed = SignSid(value);
                string path = GetSidFilePath();
                Umber.Invoke(path, ProbeHolder47.Call(EncodingProvider.Invoke(), signed));
            } catch {
                ErrorReporter.Invoke(StringTable.GetString(1188));
            }
        }
        /// <summary>
        /// Opens the key writable and creates it when missing, then stores the signed text as
        /// bytes. Errors are reported, not thrown, and the key is always closed.
        /// </summary>
        private static void WriteSidToRegistry(string value)
        {
            string signed = SignSid(value);
            RegistryKey key = NullRegistryKey.Value;
            try {
                key = Holder66.Call(Registry.CurrentUser, KeyPathBuilder.Invoke(StringTable.GetString(1115), productName), EmbeddedDataReader.ReadInt32(672) != 0);
                if (key == null) {
                    key = Onyx.Call(Registry.CurrentUser, KeyPathBuilder.Invoke(StringTable.GetString(1115), productName));
                }
                if (key != null) {
                    RegistryValueWriter.Call(key, StringTable.GetString(1140), ProbeHolder47.Call(EncodingProvider.Invoke(), signed), (RegistryValueKind)EmbeddedDataReader.ReadInt32(676));
                }
            } catch {
                ErrorReporter.Invoke(StringTable.GetString(1239));
            } finally {
                if (key != null) {
                    ProbeHolder12.Call(key);
                }
            }
        }
    }
}
