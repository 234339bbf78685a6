/*
 * Reads network and machine values through WMI queries and management classes whose names,
 * properties and filter strings all come from StringLookup. Each result is cached in a static
 * field paired with a ready flag, so later calls skip the query. GetMacAddress and GetIpAddress
 * share a two-pass search. The first pass filters devices by two substrings in one property and
 * collects a key property from each. The second pass matches adapters from another query on that
 * key. Exceptions are caught inside each method, so no query failure reaches the caller.
 */
using System;
using System.Collections;
using System.Management;
using System.Runtime.CompilerServices;
using StringTable;

namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        /// <summary>
        /// Looks for the first usable value, either directly on a filtered device or, failing that,
        /// on an adapter matched by key from a second query.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetMacAddress()
        {
            // Later calls return the cached field as it stands, even when the earlier call stored
            // nothing in it.
            if (cachedMacAddressReady)
                return (string)cachedMacAddress;
            // The flag is set before querying, so a failing or empty search is never retried.
            cachedMacAddressReady = true;
            try
            {
                // Holds, in query order, the key property of each device that passed the filters
                // but had no usable value itself; the second pass tries the keys in that order.
                ArrayList services = new ArrayList();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(StringLookup.GetString(1358));
                foreach (ManagementObject device in searcher.Get())
                {
                    if (device.GetPropertyValue(StringLookup.GetString(1420)) == null)
                        continue;
                    if (device.GetPropertyValue(StringLookup.GetString(1306)) == null)
                        continue;
                    // A device passes only if this property contains both looked-up substrings; a
                    // value containing just the first one is skipped.
                    if (!device.GetPropertyValue(StringLookup.GetString(1306)).ToString().Contains(StringLookup.GetString(1336)))
                        continue;
                    if (!device.GetPropertyValue(StringLookup.GetString(1306)).ToString().Contains(StringLookup.GetString(1346)))
                        continue;

                    object flag = device.GetPropertyValue(StringLookup.GetString(1262));
                    // A device whose flag property renders exactly as the looked-up string is
                    // dropped entirely and is not even queued for the second pass.
                    if (flag != null && flag.ToString() == StringLookup.GetString(1440))
                        continue;

                    object address = device.GetPropertyValue(StringLookup.GetString(1474));
                    // A value counts only if it is non-blank after trimming and its first
                    // character is not code 31; otherwise the device's key is queued instead.
                    if (address != null
                        && address.ToString().Trim() != string.Empty
                        && address.ToString()[0] != Convert.ToChar(31))
                    {
                        cachedMacAddress = address.ToString().Trim();
                        return (string)cachedMacAddress;
                    }

                    services.Add(device.GetPropertyValue(StringLookup.GetString(1420)).ToString());
                }

                // Second pass: for each queued key in order, scan the adapters for one whose key
                // property equals it exactly.
                searcher = new ManagementObjectSearcher(StringLookup.GetString(1502));
                ManagementObjectCollection adapters = searcher.Get();
                foreach (string service in services)
                {
                    foreach (ManagementObject adapter in adapters)
                    {
                        if (adapter.GetPropertyValue(StringLookup.GetString(1572)) == null)
                            continue;
                        if (adapter.GetPropertyValue(StringLookup.GetString(1572)).ToString() != service)
                            continue;
                        if (adapter.GetPropertyValue(StringLookup.GetString(1474)) == null)
                            continue;

                        object address = adapter.GetPropertyValue(StringLookup.GetString(1474));
                        // An empty value, or one starting with character 31, ends the scan for
                        // this key only (break, not return), so the next queued key is tried.
                        if (address.ToString() == string.Empty || address.ToString()[0] == Convert.ToChar(31))
                            break;

                        // Unlike the first pass, this value also has every occurrence of a
                        // looked-up string removed after trimming.
                        cachedMacAddress = address.ToString().Trim().Replace(StringLookup.GetString(576), "");
                        return (string)cachedMacAddress;
                    }
                }
            }
            catch
            {
                // Any WMI or conversion failure leaves an empty cached value, and the flag already
                // set keeps later calls from retrying.
                cachedMacAddress = "";
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetMachineIdentifier()
        {
            if (cachedMachineIdentifierReady)
                return (string)cachedMachineIdentifier;
            // The flag is set before the call, so a throwing ReadMachineIdentifier runs only once,
            // and the looked-up default that replaces its failure is what gets cached.
            cachedMachineIdentifierReady = true;
            try
            {
                cachedMachineIdentifier = ReadMachineIdentifier();
            }
            catch
            {
                cachedMachineIdentifier = StringLookup.GetString(1582);
            }

            return (string)cachedMachineIdentifier;
        }

        /// <summary>
        /// Uses the same two-pass search as GetMacAddress, but the first pass has no flag check and
        /// never takes a value from the device itself. Every device that passes the substring
        /// filters is queued, and the matched value is trimmed with nothing removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetIpAddress()
        {
            if (cachedIpAddressReady)
                return (string)cachedIpAddress;
            cachedIpAddressReady = true;
            try
            {
                ArrayList services = new ArrayList();
                foreach (ManagementObject device in new ManagementObjectSearcher(StringLookup.GetString(1358)).Get())
                {
                    if (device.GetPropertyValue(StringLookup.GetString(1420)) == null)
                        continue;
                    if (device.GetPropertyValue(StringLookup.GetString(1306)) == null)
                        continue;
                    if (!device.GetPropertyValue(StringLookup.GetString(1306)).ToString().Contains(StringLookup.GetString(1336)))
                        continue;
                    if (!device.GetPropertyValue(StringLookup.GetString(1306)).ToString().Contains(StringLookup.GetString(1346)))
                        continue;

                    services.Add(device.GetPropertyValue(StringLookup.GetString(1420)).ToString());
                }

                ManagementObjectCollection adapters = new ManagementObjectSearcher(StringLookup.GetString(1502)).Get();
                foreach (string service in services)
                {
                    foreach (ManagementObject adapter in adapters)
                    {
                        if (adapter.GetPropertyValue(StringLookup.GetString(1572)) == null)
                            continue;
                        if (adapter.GetPropertyValue(StringLookup.GetString(1572)).ToString() != service)
                            continue;
                        if (adapter.GetPropertyValue(StringLookup.GetString(1474)) == null)
                            continue;

                        object address = adapter.GetPropertyValue(StringLookup.GetString(1474));
                        if (address.ToString() == string.Empty || address.ToString()[0] == Convert.ToChar(31))
                            break;

                        cachedIpAddress = address.ToString().Trim();
                        return (string)cachedIpAddress;
                    }
                }
            }
            catch
            {
                cachedIpAddress = "";
            }

            return "";
        }

        /// <summary>
        /// Takes the first non-empty value of a looked-up property across a management class's
        /// instances; unlike the methods above, the ready flag is set only after the scan.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetAdapterMacAddress()
        {
            if (adapterMacCacheReady)
                return (string)adapterMacCache;

            try
            {
                string value = string.Empty;
                ManagementClass managementClass = new ManagementClass(StringLookup.GetString(1062));
                ManagementObjectCollection instances = managementClass.GetInstances();
                foreach (ManagementObject instance in instances)
                {
                    if (value == string.Empty)
                    {
                        try
                        {
                            // A null property value throws here and is swallowed by the inner
                            // catch, so that instance is skipped and value stays empty for the
                            // next one.
                            value = instance.Properties[StringLookup.GetString(1130)].Value.ToString();
                            if (value.Length != 0)
                                break;
                        }
                        catch
                        {
                        }
                    }
                }

                // This is reached only if enumeration did not throw; an outer exception leaves the
                // cache field as it was.
                adapterMacCache = value;
            }
            catch
            {
            }

            // The flag is set even after an outer exception, so the scan is not repeated and the
            // cache field keeps whatever it held before.
            adapterMacCacheReady = true;
            return (string)adapterMacCache;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetFallbackMacAddress()
        {
            // Works the same way as GetAdapterMacAddress, but over a different class and property,
            // and with the result kept in a local until the end.
            if (cachedFallbackMacAddressReady)
                return (string)cachedFallbackMacAddress;

            string value = string.Empty;
            try
            {
                ManagementClass managementClass = new ManagementClass(StringLookup.GetString(1616));
                ManagementObjectCollection instances = managementClass.GetInstances();
                foreach (ManagementObject instance in instances)
                {
                    if (value == string.Empty)
                    {
                        try
                        {
                            string candidate = instance.Properties[StringLookup.GetString(1474)].Value.ToString();
                            value = candidate;
                            if (value.Length != 0)
                                break;
                            value = string.Empty;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }

            // Assigned outside the try, so an enumeration failure still caches an empty string and
            // marks it ready.
            cachedFallbackMacAddress = value;
            cachedFallbackMacAddressReady = true;
            return (string)cachedFallbackMacAddress;
        }
    }
}
