using System;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DMFramework.NetCore.Misc;
using Microsoft.Win32;

namespace Core
{
    // One-line wrappers of framework members, called by HardwareIdentifier and MachineIdentifier.

    internal static class ProbeHolder11
    {
        /// <summary>
        /// The one instance that marks a cancelled send.
        /// </summary>
        internal static readonly Exception PendingException = new OperationCanceledException();
    }

    internal static class EmptyText
    {
        internal static readonly string Value = string.Empty;
    }

    internal static class NullRegistryKey
    {
        internal static readonly RegistryKey Value = null;
    }

    internal static class Holder14
    {
        internal static bool Invoke(string value) => string.IsNullOrEmpty(value);
    }

    internal static class Holder21
    {
        internal static bool Invoke(string path) => Directory.Exists(path);
    }

    internal static class Holder30
    {
        internal static string Invoke() => Application.ProductName;
    }

    internal static class Holder32
    {
        internal static string Call(string value, string oldValue, string newValue) => value.Replace(oldValue, newValue);
    }

    internal static class Holder44
    {
        internal static string Invoke(ref byte value, string format) => value.ToString(format);
    }

    internal static class Holder47
    {
        internal static string[] Call(RegistryKey key) => key.GetValueNames();
    }

    internal static class Holder48
    {
        internal static bool Invoke(string left, string right) => left == right;
    }

    internal static class Holder50
    {
        internal static bool Invoke(string left, string right) => string.Equals(left, right);
    }

    internal static class Holder65
    {
        internal static ManagementObjectSearcher Invoke(string query) => new ManagementObjectSearcher(query);
    }

    internal static class Holder66
    {
        internal static RegistryKey Call(RegistryKey key, string name, bool writable) => key.OpenSubKey(name, writable);
    }

    internal static class Holder71
    {
        internal static bool Invoke() => Environment.Is64BitOperatingSystem;
    }

    internal static class ProbeHolder12
    {
        internal static void Call(RegistryKey key) => key.Close();
    }

    internal static class ProbeHolder19
    {
        internal static string Invoke(string first, string second, string third) => Path.Combine(first, second, third);
    }

    internal static class ProbeHolder35
    {
        internal static byte[] Call(HashAlgorithm algorithm, byte[] data) => algorithm.ComputeHash(data);
    }

    internal static class ProbeHolder40
    {
        internal static object Call(RegistryKey key, string name) => key.GetValue(name);
    }

    internal static class ProbeHolder47
    {
        internal static byte[] Call(Encoding encoding, string value) => encoding.GetBytes(value);
    }

    internal static class ProbeHolder52
    {
        internal static RegistryKey Invoke(RegistryHive hive, RegistryView view) => RegistryKey.OpenBaseKey(hive, view);
    }

    internal static class ProbeHolder56
    {
        internal static string Invoke() => Application.CompanyName;
    }

    internal static class ProbeHolder65
    {
        internal static string Call(object value) => value.ToString();
    }

    internal static class ProbeHolder71
    {
        internal static HashAlgorithm Invoke() => SHA256.Create();
    }

    internal static class ProbeHolder75
    {
        internal static object Invoke() => new object();
    }

    internal static class SearcherRunner
    {
        internal static ManagementObjectCollection Call(ManagementObjectSearcher searcher) => searcher.Get();
    }

    internal static class EnumeratorFactory
    {
        internal static ManagementObjectCollection.ManagementObjectEnumerator Call(ManagementObjectCollection collection) => collection.GetEnumerator();
    }

    internal static class EnumeratorAdvancer
    {
        internal static bool Call(ManagementObjectCollection.ManagementObjectEnumerator enumerator) => enumerator.MoveNext();
    }

    internal static class EnumeratorCurrent
    {
        internal static ManagementBaseObject Call(ManagementObjectCollection.ManagementObjectEnumerator enumerator) => enumerator.Current;
    }

    internal static class ManagementObjectCast
    {
        internal static ManagementObject Convert(ManagementBaseObject value) => (ManagementObject)value;
    }

    internal static class PropertyReader
    {
        internal static object Call(ManagementObject item, string name) => item[name];
    }

    internal static class Xenon
    {
        internal static void Call(IDisposable value) => value.Dispose();
    }

    internal static class TextTrimmer
    {
        internal static string Call(string value) => value.Trim();
    }

    internal static class TextLength
    {
        internal static int Call(string value) => value.Length;
    }

    internal static class TextSlicer
    {
        internal static string Call(string value, int startIndex, int length) => value.Substring(startIndex, length);
    }

    internal static class TextHead
    {
        internal static string Call(string value, int startIndex) => value.Substring(startIndex);
    }

    internal static class MonitorGate
    {
        internal static void Invoke(object value, ref bool lockTaken) => Monitor.Enter(value, ref lockTaken);
    }

    internal static class MonitorRelease
    {
        internal static void Invoke(object value) => Monitor.Exit(value);
    }

    internal static class PathJoiner
    {
        internal static string Invoke(string first, string second) => Path.Combine(first, second);
    }

    internal static class FolderLocator
    {
        internal static string Invoke(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder);
    }

    internal static class DirectoryCreator
    {
        internal static DirectoryInfo Invoke(string path) => Directory.CreateDirectory(path);
    }

    internal static class ErrorReporter
    {
        internal static void Invoke(string message) => MBBase.Log(message);
    }

    internal static class GuidFactory
    {
        internal static Guid Invoke() => Guid.NewGuid();
    }

    internal static class FileCheck
    {
        internal static bool Invoke(string path) => File.Exists(path);
    }

    internal static class FileReader
    {
        internal static byte[] Invoke(string path) => File.ReadAllBytes(path);
    }

    internal static class Umber
    {
        internal static void Invoke(string path, byte[] data) => File.WriteAllBytes(path, data);
    }

    internal static class BytesDecoder
    {
        internal static string Call(Encoding encoding, byte[] data) => encoding.GetString(data);
    }

    internal static class EncodingProvider
    {
        internal static Encoding Invoke() => Encoding.UTF8;
    }

    internal static class KeyPathBuilder
    {
        internal static string Invoke(string first, string second) => string.Concat(first, second);
    }

    internal static class Onyx
    {
        internal static RegistryKey Call(RegistryKey key, string name) => key.CreateSubKey(name);
    }

    internal static class ByteArrayCast
    {
        internal static byte[] Convert(object value) => (byte[])value;
    }

    internal static class Utf8Decoder
    {
        internal static string Invoke(string first, string second) => string.Concat(first, second);
    }

    internal static class BuilderFactory
    {
        internal static StringBuilder Invoke() => new StringBuilder();
    }

    internal static class BuilderAppender
    {
        internal static StringBuilder Call(StringBuilder builder, string value) => builder.Append(value);
    }

    internal static class ArrayLength
    {
        internal static int Count(Array value) => value.Length;
    }

    internal static class RegistryValueWriter
    {
        internal static void Call(RegistryKey key, string name, object value, RegistryValueKind kind) => key.SetValue(name, value, kind);
    }
}
