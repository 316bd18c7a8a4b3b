using System;
using System.Linq;
using System.Management;
using Microsoft.Win32;
namespace Core
{
    internal class HardwareIdentifier
    {
        /// <summary>
        /// Codes without their own text fall through to the hardware identifier, so unknown codes
        /// still return a value.
        /// </summary>
        internal static string DescribeWindowsVersion(DetectionCode code)
        {
            switch (code) {
            case DetectionCode.Step00:
                return StringTable.GetString(1300);
            case DetectionCode.Step09:
                return StringTable.GetString(1315);
            case DetectionCode.Step10:
                return StringTable.GetString(1324);
            case DetectionCode.Step11:
                return StringTable.GetString(1329);
            case DetectionCode.Step12:
                return StringTable.GetString(1352);
            case DetectionCode.Step13:
                return StringTable.GetString(1363);
            case DetectionCode.Step14:
                return StringTable.GetString(1386);
            case DetectionCode.Step15:
                return StringTable.GetString(1389);
            case DetectionCode.Step16:
                return StringTable.GetString(1416);
            case DetectionCode.Step17:
                return StringTable.GetString(1419);
            default:
                return ReadHardwareId();
            }
        }
        /// <summary>
        /// Returns the first result's property from system management data, with two substrings
        /// removed and the result trimmed. If that is empty or the query throws, the value is read
        /// from the machine registry instead.
        /// </summary>
        internal static string ReadHardwareId()
        {
            string result = string.Empty;
            try {
                ManagementObjectSearcher searcher = Holder65.Invoke(StringTable.GetString(1436));
                ManagementObjectCollection collection = SearcherRunner.Call(searcher);
                // The enumerator, the collection and the searcher are disposed in finally because
                // the loop exits early with break after the first item.
                ManagementObjectCollection.ManagementObjectEnumerator enumerator = EnumeratorFactory.Call(collection);
                try {
                    while (EnumeratorAdvancer.Call(enumerator)) {
                        using (ManagementObject item = ManagementObjectCast.Convert(EnumeratorCurrent.Call(enumerator)))
                            result = ProbeHolder65.Call(PropertyReader.Call(item, StringTable.GetString(1519)));
                        break;
                    }
                } finally {
                    if (enumerator != null) {
                        Xenon.Call(enumerator);
                    }
                    Xenon.Call(collection);
                    Xenon.Call(searcher);
                }
                result = Holder32.Call(result, StringTable.GetString(1534), "");
                result = Holder32.Call(result, StringTable.GetString(310), "");
                result = TextTrimmer.Call(result);
            } catch {
                result = string.Empty;
            }
            if (!Holder14.Invoke(result)) {
                return result;
            }
            try {
                RegistryKey key = NullRegistryKey.Value;
                string excluded;
                string value;
                try {
                    // Chooses the registry view from a runtime check, so the same key is read
                    // whichever view the process would get by default.
                    key = ProbeHolder52.Invoke((RegistryHive)EmbeddedDataReader.ReadInt32(680), (RegistryView)(Holder71.Invoke() ? EmbeddedDataReader.ReadInt32(688) : EmbeddedDataReader.ReadInt32(684)));
                    key = Holder66.Call(key, StringTable.GetString(1553), EmbeddedDataReader.ReadInt32(692) != 0);
                    if (key != null) {
                        excluded = Holder47.Call(key).Contains(StringTable.GetString(1642)) ? ProbeHolder65.Call(ProbeHolder40.Call(key, StringTable.GetString(1642))) : EmptyText.Value;
                        value = Holder47.Call(key).Contains(StringTable.GetString(1661)) ? ProbeHolder65.Call(ProbeHolder40.Call(key, StringTable.GetString(1661))) : EmptyText.Value;
                        if (!Holder14.Invoke(value)) {
                            value = Holder32.Call(value, StringTable.GetString(1534), "");
                            value = Holder32.Call(value, StringTable.GetString(310), "");
                            if (!Holder14.Invoke(excluded)) {
                                // A second registry value names a substring that is removed from
                                // the identifier, and it applies only when it is present.
                                value = Holder32.Call(value, excluded, "");
                            }
                            value = TextTrimmer.Call(value);
                        }
                        result = value;
                        ProbeHolder12.Call(key);
                    }
                } catch {
                    if (key != null) {
                        ProbeHolder12.Call(key);
                    }
                }
            } catch {
                // Only a failure outside the inner handler reaches here. Errors inside it leave
                // the result empty.
                result = StringTable.GetString(1300);
            }
            return result;
        }
    }
}
