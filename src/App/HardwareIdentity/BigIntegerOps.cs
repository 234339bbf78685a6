/*
 * Gathers machine details through WMI and joins identifier values into text, and hashes text with
 * SHA-256 in several output forms. BuildHardwareReport reads the first instance of each of three
 * WMI classes, stores chosen property values as named entries in groups, adds those groups to a
 * report object and serializes the report into a byte array. Each hash helper encodes its input
 * with the encoding from ColorCodec.GetUnicodeEncoding before hashing; they differ only in
 * preprocessing and output format. BuildSelectorText and BuildFilterText join up to four
 * flag-selected identifier values with one shared separator string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Management;
using System.Runtime.CompilerServices;

namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] BuildHardwareReport()
        {
            // Each of the three loops below adds at most one group, so the report ends with zero
            // to three groups; a class with no instances adds nothing.
            ChunkReader report = new ChunkReader();

            ManagementClass firstSearcher = new ManagementClass(StringTable.StringLookup.GetString(894));
            ManagementObjectCollection firstInstances = firstSearcher.GetInstances();
            foreach (ManagementObject item in firstInstances)
            {
                ElementGroup group = new ElementGroup(StringTable.StringLookup.GetString(918));
                // A null property value becomes an empty string, so the entry is still written
                // rather than skipped.
                DisplayResources.SetGroupEntry(group, StringTable.StringLookup.GetString(930), item.Properties[StringTable.StringLookup.GetString(930)].Value?.ToString() ?? "", "");
                DisplayResources.SetGroupEntry(group, StringTable.StringLookup.GetString(958), item.Properties[StringTable.StringLookup.GetString(958)].Value?.ToString() ?? "", "");
                DisplayResources.SetGroupEntry(group, StringTable.StringLookup.GetString(976), item.Properties[StringTable.StringLookup.GetString(976)].Value?.ToString() ?? "", "");
                AddGroup(GetGroups(report), group);
                // Leaving after the first item means only the first instance WMI returns is used,
                // even when the class has several.
                break;
            }

            ManagementClass secondSearcher = new ManagementClass(StringTable.StringLookup.GetString(1014));
            ManagementObjectCollection secondInstances = secondSearcher.GetInstances();
            foreach (ManagementObject item in secondInstances)
            {
                ElementGroup group = new ElementGroup(StringTable.StringLookup.GetString(1048));
                // The same property-name key used in the first group is read here from a different
                // class.
                DisplayResources.SetGroupEntry(group, StringTable.StringLookup.GetString(930), item.Properties[StringTable.StringLookup.GetString(930)].Value?.ToString() ?? "", "");
                AddGroup(GetGroups(report), group);
                break;
            }

            ManagementClass thirdSearcher = new ManagementClass(StringTable.StringLookup.GetString(1062));
            ManagementObjectCollection thirdInstances = thirdSearcher.GetInstances();
            foreach (ManagementObject item in thirdInstances)
            {
                ElementGroup group = new ElementGroup(StringTable.StringLookup.GetString(1096));
                DisplayResources.SetGroupEntry(group, StringTable.StringLookup.GetString(930), item.Properties[StringTable.StringLookup.GetString(930)].Value?.ToString() ?? "", "");
                DisplayResources.SetGroupEntry(group, StringTable.StringLookup.GetString(1118), item.Properties[StringTable.StringLookup.GetString(1118)].Value?.ToString() ?? "", "");
                DisplayResources.SetGroupEntry(group, StringTable.StringLookup.GetString(1130), item.Properties[StringTable.StringLookup.GetString(1130)].Value?.ToString() ?? "", "");
                AddGroup(GetGroups(report), group);
                break;
            }

            // The report is written through a StreamWriter into memory, and ToArray copies the
            // stream's whole contents whatever its current position.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            DisplayResources.SaveReport(report, writer);
            return stream.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ComputeSha256Hex(object text)
        {
            byte[] bytes;
            HashAlgorithm algorithm;
            // The encoded result is cast to byte[], so any other return type from EncodeText
            // throws InvalidCastException here.
            bytes = (byte[])ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), text);
            // If constructing the provider-backed SHA-256 throws for any reason, the managed
            // implementation is used instead; both compute standard SHA-256, so the digest is the
            // same either way.
            try
            {
                algorithm = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            }
            catch
            {
                algorithm = new System.Security.Cryptography.SHA256Managed();
            }
            var digest = algorithm.ComputeHash(bytes);
            // BitConverter.ToString gives uppercase hex pairs joined by hyphens, so a 32-byte
            // digest becomes 95 characters such as "3A-F0-...".
            return BitConverter.ToString(digest);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ComputeSha256Bytes(object text)
        {
            byte[] bytes = (byte[])ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), text);
            HashAlgorithm algorithm;
            try
            {
                algorithm = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            }
            catch
            {
                algorithm = new System.Security.Cryptography.SHA256Managed();
            }
            // Returns the raw 32-byte digest with no text formatting.
            return algorithm.ComputeHash(bytes);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ComputeSha256Digest(object text)
        {
            byte[] bytes = (byte[])ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), text);
            // ReverseBytes is called on the encoded bytes and its return value is ignored, so only
            // changes it makes to the array itself reach the hash; that is the one difference from
            // ComputeSha256Bytes.
            ReverseBytes(bytes);
            HashAlgorithm algorithm;
            try
            {
                algorithm = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            }
            catch
            {
                algorithm = new System.Security.Cryptography.SHA256Managed();
            }
            return algorithm.ComputeHash(bytes);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ComputeSha256Base64(object text)
        {
            byte[] bytes = (byte[])ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), text);
            HashAlgorithm algorithm;
            try
            {
                algorithm = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            }
            catch
            {
                algorithm = new System.Security.Cryptography.SHA256Managed();
            }
            var digest = algorithm.ComputeHash(bytes);
            // Base64 of a 32-byte digest is always 44 characters ending in a single "=".
            return Convert.ToBase64String(digest);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveReportToFile(object path)
        {
            // The inventory comes from CollectInventory, not BuildHardwareReport. It is serialized
            // before the file is opened, so a failure here leaves any existing file untouched.
            ChunkReader reader = (ChunkReader)CollectInventory();
            byte[] data = (byte[])SaveReportToBytes(reader);
            // FileMode.Create truncates an existing file or creates a new one, and the finally
            // block closes the stream even if Write throws.
            System.IO.FileStream stream = new FileStream((string)path, FileMode.Create, FileAccess.ReadWrite);
            try
            {
                stream.Write(data, 0, data.Length);
            }
            finally
            {
                stream.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildSelectorText(bool useFirst, bool useSecond, bool useThird, bool useFourth)
        {
            // The separator is added only when result is already non-empty, so no value gets a
            // leading separator. With flags (true, true, false, false) the result is first +
            // separator + second; if the first value is empty, the second follows with no
            // separator.
            string result = "";
            if (useFirst)
                result = GetFirstWmiSerialValue();
            if (useSecond)
            {
                if (result.Length > 0)
                    result += StringTable.StringLookup.GetString(1156);
                result += GetRegistryDerivedValue();
            }
            if (useThird)
            {
                if (result.Length > 0)
                    result += StringTable.StringLookup.GetString(1156);
                result += GetAdapterMacAddress();
            }
            if (useFourth)
            {
                if (result.Length > 0)
                    result += StringTable.StringLookup.GetString(1156);
                result += GetMachineIdentifier();
            }
            return result;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildFilterText(bool useFirst, bool useSecond, bool useThird, bool useFourth)
        {
            string result = "";
            if (useFirst)
                result = GetWmiValueWithFallback();
            if (useSecond)
            {
                if (result.Length > 0)
                    result += StringTable.StringLookup.GetString(1156);
                result += GetRegistryDerivedValue();
            }
            if (useThird)
            {
                if (result.Length > 0)
                    result += StringTable.StringLookup.GetString(1156);
                result += GetAdapterMacAddress();
            }
            if (useFourth)
            {
                if (result.Length > 0)
                    result += StringTable.StringLookup.GetString(1156);
                result += GetMachineIdentifier();
            }
            return result;
        }
    }
}
