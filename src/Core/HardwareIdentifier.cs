/*
 * Maps a detected Windows version code to display text from the string table, and for any other
 * code returns a hardware identifier string instead. The identifier comes from the first object
 * returned by a WMI query. If that gives nothing or throws, it falls back to a value read from a
 * registry key. Both sources are cleaned the same way, by removing two table strings and trimming,
 * so callers get comparable text from either path.
 */
using System;
using System.Linq;
using System.Management;
using Microsoft.Win32;
namespace Core
{
    internal class HardwareIdentifier
    {
        /// <summary>
        /// Codes without their own text fall through to the hardware identifier, so every code
        /// returns a value.
        /// </summary>
        internal static string DescribeWindowsVersion(DetectionCode code)
        {
            // Each listed code maps to a fixed string-table entry. Entry 1300 is also the registry
            // fallback's failure result, so Unknown and a failed lookup produce the same text.
            switch (code) {
            case DetectionCode.Unknown:
                return StringTable.GetString(1300);
            case DetectionCode.Windows2000:
                return StringTable.GetString(1315);
            case DetectionCode.WindowsXP:
                return StringTable.GetString(1324);
            case DetectionCode.WindowsXP64:
                return StringTable.GetString(1329);
            case DetectionCode.WindowsServer2003:
                return StringTable.GetString(1352);
            case DetectionCode.WindowsVista:
                return StringTable.GetString(1363);
            case DetectionCode.WindowsServer2008:
                return StringTable.GetString(1386);
            case DetectionCode.Windows7:
                return StringTable.GetString(1389);
            case DetectionCode.WindowsServer2008R2:
                return StringTable.GetString(1416);
            case DetectionCode.Windows8:
                return StringTable.GetString(1419);
            default:
                return ReadHardwareId();
            }
        }
        internal static string ReadHardwareId()
        {
            string result = string.Empty;
            try {
                // Only the first result matters. A missing property value makes ToString throw,
                // and the outer catch turns that into an empty string so the registry fallback
                // runs.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(StringTable.GetString(1436));
                ManagementObjectCollection collection = searcher.Get();
                // The enumerator, the collection and the searcher are disposed in finally because
                // the loop exits early with break after the first item.
                ManagementObjectCollection.ManagementObjectEnumerator enumerator = collection.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        using (ManagementObject item = (ManagementObject)enumerator.Current)
                            result = item[StringTable.GetString(1519)].ToString();
                        break;
                    }
                } finally {
                    if (enumerator != null) {
                        enumerator.Dispose();
                    }
                    collection.Dispose();
                    searcher.Dispose();
                }
                // When the query returns no objects, result stays empty, and these replacements
                // and Trim leave it empty.
                result = result.Replace(StringTable.GetString(1534), "");
                result = result.Replace(StringTable.GetString(310), "");
                result = result.Trim();
            } catch {
                result = string.Empty;
            }
            // A non-empty WMI value wins; the registry is read only when WMI gave nothing usable.
            if (!string.IsNullOrEmpty(result)) {
                return result;
            }
            try {
                RegistryKey key = null;
                string excluded;
                string value;
                try {
                    // The hive, both candidate views and the write flag are read from embedded
                    // data, and the view is chosen by Environment.Is64BitOperatingSystem.
                    key = RegistryKey.OpenBaseKey((RegistryHive)EmbeddedDataReader.ReadInt32(680), (RegistryView)(Environment.Is64BitOperatingSystem ? EmbeddedDataReader.ReadInt32(688) : EmbeddedDataReader.ReadInt32(684)));
                    key = key.OpenSubKey(StringTable.GetString(1553), EmbeddedDataReader.ReadInt32(692) != 0);
                    if (key != null) {
                        // Each value is read only if its name is present and otherwise defaults to
                        // empty; the first value's text is later cut out of the second.
                        excluded = key.GetValueNames().Contains(StringTable.GetString(1642)) ? key.GetValue(StringTable.GetString(1642)).ToString() : string.Empty;
                        value = key.GetValueNames().Contains(StringTable.GetString(1661)) ? key.GetValue(StringTable.GetString(1661)).ToString() : string.Empty;
                        if (!string.IsNullOrEmpty(value)) {
                            value = value.Replace(StringTable.GetString(1534), "");
                            value = value.Replace(StringTable.GetString(310), "");
                            if (!string.IsNullOrEmpty(excluded)) {
                                // For example, if value is "ABC-123-XYZ" after the other removals
                                // and excluded is "XYZ", this leaves "ABC-123-" before trimming.
                                value = value.Replace(excluded, "");
                            }
                            value = value.Trim();
                        }
                        // An empty or missing value sets result to empty, so the method returns
                        // empty when neither source has data.
                        result = value;
                        key.Close();
                    }
                } catch {
                    // Errors while reading only close the key and leave result as it was, which is
                    // empty at this point.
                    if (key != null) {
                        key.Close();
                    }
                }
            } catch {
                // Reached only if something outside the inner handler throws, and returns the same
                // text as an unknown version.
                result = StringTable.GetString(1300);
            }
            return result;
        }
    }
}
