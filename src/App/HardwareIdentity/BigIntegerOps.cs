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
            ChunkReader report = new ChunkReader();

            ManagementClass firstSearcher = new ManagementClass(StringTable.StringLookup.iAGT7PZUW(894));
            ManagementObjectCollection firstInstances = firstSearcher.GetInstances();
            // Only the first instance is recorded because of the break. If the class has no
            // instances, no group is added and the report simply lacks this section.
            foreach (ManagementObject item in firstInstances)
            {
                ElementGroup group = new ElementGroup(StringTable.StringLookup.iAGT7PZUW(918));
                // A missing or null property value is stored as an empty string, so every group
                // always has all of its fields.
                DisplayResources.WriteRegistryValue(group, StringTable.StringLookup.iAGT7PZUW(930), item.Properties[StringTable.StringLookup.iAGT7PZUW(930)].Value?.ToString() ?? "", "");
                DisplayResources.WriteRegistryValue(group, StringTable.StringLookup.iAGT7PZUW(958), item.Properties[StringTable.StringLookup.iAGT7PZUW(958)].Value?.ToString() ?? "", "");
                DisplayResources.WriteRegistryValue(group, StringTable.StringLookup.iAGT7PZUW(976), item.Properties[StringTable.StringLookup.iAGT7PZUW(976)].Value?.ToString() ?? "", "");
                // Groups are appended in query order (first, second, third class). Changing that
                // order changes the report bytes and anything hashed from them.
                AddGroup(GetGroups(report), group);
                break;
            }

            ManagementClass secondSearcher = new ManagementClass(StringTable.StringLookup.iAGT7PZUW(1014));
            ManagementObjectCollection secondInstances = secondSearcher.GetInstances();
            foreach (ManagementObject item in secondInstances)
            {
                ElementGroup group = new ElementGroup(StringTable.StringLookup.iAGT7PZUW(1048));
                DisplayResources.WriteRegistryValue(group, StringTable.StringLookup.iAGT7PZUW(930), item.Properties[StringTable.StringLookup.iAGT7PZUW(930)].Value?.ToString() ?? "", "");
                AddGroup(GetGroups(report), group);
                break;
            }

            ManagementClass thirdSearcher = new ManagementClass(StringTable.StringLookup.iAGT7PZUW(1062));
            ManagementObjectCollection thirdInstances = thirdSearcher.GetInstances();
            foreach (ManagementObject item in thirdInstances)
            {
                ElementGroup group = new ElementGroup(StringTable.StringLookup.iAGT7PZUW(1096));
                DisplayResources.WriteRegistryValue(group, StringTable.StringLookup.iAGT7PZUW(930), item.Properties[StringTable.StringLookup.iAGT7PZUW(930)].Value?.ToString() ?? "", "");
                DisplayResources.WriteRegistryValue(group, StringTable.StringLookup.iAGT7PZUW(1118), item.Properties[StringTable.StringLookup.iAGT7PZUW(1118)].Value?.ToString() ?? "", "");
                DisplayResources.WriteRegistryValue(group, StringTable.StringLookup.iAGT7PZUW(1130), item.Properties[StringTable.StringLookup.iAGT7PZUW(1130)].Value?.ToString() ?? "", "");
                AddGroup(GetGroups(report), group);
                break;
            }

            MemoryStream MemoryStreamObj = new MemoryStream();
            StreamWriter Sw = new StreamWriter(MemoryStreamObj);
            DisplayResources.SaveReport(report, Sw);
            return MemoryStreamObj.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ComputeSha256Hex(object e)
        {
            byte[] o;
            HashAlgorithm w;
            // The SHA-256 methods below all hash bytes produced by the same conversion of the
            // input, so each output form describes the same digest of the same input.
            o = (byte[])ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), e);
            try
            {
                // If creating the CryptoServiceProvider throws, the managed implementation is used
                // instead. Both compute the same SHA-256 digest, so the result does not depend on
                // which one was created.
                w = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            }
            catch
            {
                w = new System.Security.Cryptography.SHA256Managed();
            }
            var x = w.ComputeHash(o);
            // BitConverter.ToString writes uppercase hex pairs joined by hyphens. A 32-byte digest
            // gives 95 characters ("AB-CD-…"), not a plain 64-character hex string.
            return BitConverter.ToString(x);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ComputeSha256Bytes(object e)
        {
            byte[] o = (byte[])ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), e);
            HashAlgorithm w;
            try
            {
                w = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            }
            catch
            {
                w = new System.Security.Cryptography.SHA256Managed();
            }
            return w.ComputeHash(o);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ComputeSha256Digest(object e)
        {
            byte[] o = (byte[])ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), e);
            // This runs on the converted bytes before they are hashed, so any change it makes to
            // the array changes the digest. This form can therefore differ from ComputeSha256Bytes
            // for the same input.
            IUwe8UiF5s6RlXjpl2K(o);
            HashAlgorithm w;
            try
            {
                w = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            }
            catch
            {
                w = new System.Security.Cryptography.SHA256Managed();
            }
            return w.ComputeHash(o);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ComputeSha256Base64(object e)
        {
            byte[] o = (byte[])ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), e);
            HashAlgorithm w;
            try
            {
                w = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            }
            catch
            {
                w = new System.Security.Cryptography.SHA256Managed();
            }
            var x = w.ComputeHash(o);
            // A 32-byte digest always encodes to 44 Base64 characters, ending in a single '='.
            return Convert.ToBase64String(x);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveReportToFile(object e)
        {
            ChunkReader reader = (ChunkReader)CollectInventory();
            byte[] data = (byte[])ejukx9y083X1TIj25oW(reader);
            // FileMode.Create overwrites an existing file and truncates it to the new report
            // length.
            System.IO.FileStream stream = new FileStream((string)e, FileMode.Create, FileAccess.ReadWrite);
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
        internal static string BuildSelectorText(bool e, bool o, bool w, bool x)
        {
            // The separator goes only between parts that are already present, so there is never a
            // leading or trailing separator. With all flags false the result is "". If a selected
            // part is empty, the next part is appended without a separator.
            string y = "";
            if (e)
                y = (string)GetFirstWmiSerialValue();
            if (o)
            {
                if (y.Length > 0)
                    y += StringTable.StringLookup.iAGT7PZUW(1156);
                y += GetRegistryDerivedValue();
            }
            if (w)
            {
                if (y.Length > 0)
                    y += StringTable.StringLookup.iAGT7PZUW(1156);
                y += GetAdapterMacAddress();
            }
            if (x)
            {
                if (y.Length > 0)
                    y += StringTable.StringLookup.iAGT7PZUW(1156);
                y += GetMachineIdentifier();
            }
            return y;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildFilterText(bool e, bool o, bool w, bool x)
        {
            // This builds the string the same way as BuildSelectorText, but the first part comes
            // from a different source. The other three parts and the separator are shared with it.
            string y = "";
            if (e)
                y = (string)GetWmiValueWithFallback();
            if (o)
            {
                if (y.Length > 0)
                    y += StringTable.StringLookup.iAGT7PZUW(1156);
                y += GetRegistryDerivedValue();
            }
            if (w)
            {
                if (y.Length > 0)
                    y += StringTable.StringLookup.iAGT7PZUW(1156);
                y += GetAdapterMacAddress();
            }
            if (x)
            {
                if (y.Length > 0)
                    y += StringTable.StringLookup.iAGT7PZUW(1156);
                y += GetMachineIdentifier();
            }
            return y;
        }
    }
}
