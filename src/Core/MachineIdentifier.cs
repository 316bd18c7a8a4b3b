/*
 * Provides a per-user identifier that is generated once as a GUID and kept in two places: a file
 * under a vendor and product folder, and a binary value under a current-user registry key. Each
 * stored copy is the GUID followed by a SHA-256-derived checksum, which SignSid builds, IsValidSid
 * checks and ExtractSid strips off. The Sid property loads the value once under a lock and caches
 * it. LoadOrCreateSid reconciles the two copies, repairing one from the other when only one is
 * valid and creating a new GUID when neither is.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DMFramework.NetCore.Misc;
using Microsoft.Win32;
namespace Core
{
    internal class MachineIdentifier
    {
        private const string SidFileName = "SID.info";
        private const string SidValueName = "SID";
        /// <summary>
        /// The product and company names from the application's assembly information form both the
        /// folder path and the registry key name, so different products keep separate identifiers.
        /// </summary>
        private static string productName = Application.ProductName;
        private static string vendorName = Application.CompanyName;
        private static object syncRoot = new object();
        /// <summary>
        /// Empty means not loaded yet; once filled, the getter returns it without touching the disk
        /// or registry again.
        /// </summary>
        private static string cachedSid = string.Empty;
        public static string Sid
        {
            // Loading and caching happen inside the lock, so concurrent first callers cannot each
            // create and write a different GUID.
            get {
                object lockObject = null;
                bool lockTaken = EmbeddedDataReader.ReadInt32(596) != 0;
                try {
                    Monitor.Enter(lockObject = syncRoot, ref lockTaken);
                    if (!string.IsNullOrEmpty(cachedSid)) {
                        return cachedSid;
                    }
                    cachedSid = LoadOrCreateSid();
                    return cachedSid;
                } finally {
                    if (lockTaken) {
                        Monitor.Exit(lockObject);
                    }
                }
            }
        }
        private static string GetSidFilePath()
        {
            // The path is a special folder chosen by embedded data, then vendor, product and a
            // table subfolder. A failure to create the folder is only logged, so later file reads
            // and writes fail inside their own catch blocks.
            string folder = Path.Combine(Environment.GetFolderPath((Environment.SpecialFolder)EmbeddedDataReader.ReadInt32(600)), Path.Combine(vendorName, productName, StringTable.GetString(1003)));
            if (!Directory.Exists(folder)) {
                try {
                    Directory.CreateDirectory(folder);
                } catch {
                    MBBase.Log(StringTable.GetString(1008));
                }
            }
            return Path.Combine(folder, StringTable.GetString(1061));
        }
        private static string LoadOrCreateSid()
        {
            string sid = string.Empty;
            // A new identifier is created when HasStoredSid reports nothing stored. Otherwise both
            // copies are read and compared as full signed strings.
            if (!HasStoredSid()) {
                sid = CreateSid();
            } else {
                string fileSid = ReadSidFromFile();
                string registrySid = ReadSidFromRegistry();
                // Matching copies are used only if their checksum verifies. Matching but invalid
                // copies, such as both altered the same way, are replaced with a new GUID.
                if (fileSid == registrySid) {
                    if (IsValidSid(fileSid)) {
                        return ExtractSid(fileSid);
                    }
                    sid = CreateSid();
                } else {
                    // Example: if the file holds a valid signed GUID and the registry value was
                    // deleted, the registry read returns empty, the copies differ, and the file's
                    // GUID is written back to the registry. The file is checked first, so when
                    // both copies are valid but different, the file copy wins.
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
        private static string CreateSid()
        {
            // A fresh GUID is written to both stores before it is returned. Write failures are
            // only logged, so the returned value may end up persisted in neither place.
            string sid = Guid.NewGuid().ToString();
            WriteSidToFile(sid);
            WriteSidToRegistry(sid);
            return sid;
        }
        private static bool HasStoredSid()
        {
            string path = GetSidFilePath();
            // Calling ReadSidFromRegistry here can create the registry key as a side effect.
            if (File.Exists(path) || !string.IsNullOrEmpty(ReadSidFromRegistry())) {
                return EmbeddedDataReader.ReadInt32(604) != 0;
            }
            return EmbeddedDataReader.ReadInt32(608) != 0;
        }
        private static string ReadSidFromFile()
        {
            string sid = string.Empty;
            string path = GetSidFilePath();
            try {
                // A missing or unreadable file is logged and yields empty, so reconciliation
                // treats the file copy as different from any non-empty registry copy.
                byte[] data = File.ReadAllBytes(path);
                sid = Encoding.UTF8.GetString(data);
            } catch {
                MBBase.Log(StringTable.GetString(1078));
            }
            return sid;
        }
        private static string ReadSidFromRegistry()
        {
            string sid = string.Empty;
            RegistryKey key = null;
            try {
                // If the key does not exist it is created, so even a first read leaves a key
                // behind. A value that is missing or null yields empty.
                key = Registry.CurrentUser.OpenSubKey(string.Concat(StringTable.GetString(1115), productName), EmbeddedDataReader.ReadInt32(612) != 0);
                if (key == null) {
                    key = Registry.CurrentUser.CreateSubKey(string.Concat(StringTable.GetString(1115), productName));
                }
                if (key != null) {
                    if (!key.GetValueNames().Contains(StringTable.GetString(1140))) {
                        return string.Empty;
                    }
                    object value = key.GetValue(StringTable.GetString(1140));
                    if (value != null) {
                        try {
                            // WriteSidToRegistry stores UTF-8 bytes here; any other value type
                            // fails this cast and counts as empty.
                            byte[] data = (byte[])value;
                            sid = Encoding.UTF8.GetString(data);
                        } catch {
                            return string.Empty;
                        }
                    }
                }
            } catch {
            } finally {
                if (key != null) {
                    key.Close();
                }
            }
            return sid;
        }
        private static bool IsValidSid(string value)
        {
            if (string.IsNullOrEmpty(value)) {
                return EmbeddedDataReader.ReadInt32(616) != 0;
            }
            if (value.Length <= EmbeddedDataReader.ReadInt32(620)) {
                return EmbeddedDataReader.ReadInt32(624) != 0;
            }
            // The stored string is split into a payload and a trailing checksum using embedded
            // offsets. The checksum is then recomputed the way SignSid builds it and compared with
            // ordinal equality.
            string payload = value.Substring(EmbeddedDataReader.ReadInt32(628), value.Length - EmbeddedDataReader.ReadInt32(632));
            string checksum = value.Substring(value.Length - EmbeddedDataReader.ReadInt32(636));
            byte[] bytes = Encoding.UTF8.GetBytes(string.Concat(payload, StringTable.GetString(1147)));
            HashAlgorithm algorithm = SHA256.Create();
            byte[] hash = algorithm.ComputeHash(bytes);
            StringBuilder builder = new StringBuilder();
            // Bytes are picked from the digest starting at one embedded index and advancing by
            // another, and each is formatted with a table format string.
            for (int index = EmbeddedDataReader.ReadInt32(640); index < hash.Length; index += EmbeddedDataReader.ReadInt32(644)) {
                builder.Append(hash[index].ToString(StringTable.GetString(95)));
            }
            if (string.Equals(checksum, builder.ToString())) {
                return EmbeddedDataReader.ReadInt32(648) != 0;
            }
            return EmbeddedDataReader.ReadInt32(652) != 0;
        }
        private static string ExtractSid(string value)
        {
            // Removes the checksum using embedded offsets. Callers pass only values that already
            // passed IsValidSid.
            return value.Substring(EmbeddedDataReader.ReadInt32(656), value.Length - EmbeddedDataReader.ReadInt32(660));
        }
        private static string SignSid(string value)
        {
            // The table string mixed into the hash must stay identical to the one in IsValidSid,
            // or every stored copy stops validating and a new GUID gets created.
            byte[] bytes = Encoding.UTF8.GetBytes(string.Concat(value, StringTable.GetString(1147)));
            HashAlgorithm algorithm = SHA256.Create();
            byte[] hash = algorithm.ComputeHash(bytes);
            StringBuilder builder = new StringBuilder();
            for (int index = EmbeddedDataReader.ReadInt32(664); index < hash.Length; index += EmbeddedDataReader.ReadInt32(668)) {
                builder.Append(hash[index].ToString(StringTable.GetString(95)));
            }
            return string.Concat(value, builder.ToString());
        }
        private static void WriteSidToFile(string value)
        {
            try {
                string signed = SignSid(value);
                string path = GetSidFilePath();
                // The signed form, not the bare GUID, is written as UTF-8 bytes and overwrites any
                // previous file.
                File.WriteAllBytes(path, Encoding.UTF8.GetBytes(signed));
            } catch {
                MBBase.Log(StringTable.GetString(1188));
            }
        }
        private static void WriteSidToRegistry(string value)
        {
            string signed = SignSid(value);
            RegistryKey key = null;
            try {
                key = Registry.CurrentUser.OpenSubKey(string.Concat(StringTable.GetString(1115), productName), EmbeddedDataReader.ReadInt32(672) != 0);
                if (key == null) {
                    key = Registry.CurrentUser.CreateSubKey(string.Concat(StringTable.GetString(1115), productName));
                }
                if (key != null) {
                    // The registry copy holds the same signed bytes as the file, with the value
                    // kind read from embedded data; ReadSidFromRegistry casts it back to a byte
                    // array.
                    key.SetValue(StringTable.GetString(1140), Encoding.UTF8.GetBytes(signed), (RegistryValueKind)EmbeddedDataReader.ReadInt32(676));
                }
            } catch {
                MBBase.Log(StringTable.GetString(1239));
            } finally {
                if (key != null) {
                    key.Close();
                }
            }
        }
    }
}
