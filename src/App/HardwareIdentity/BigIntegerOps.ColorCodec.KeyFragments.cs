/*
 * Builds hardware-derived key fragments into shared static fields, then derives a grouped key
 * string from selector text. CollectSystemData hashes several identifiers: the adapter MAC, the
 * composite identifier, the physical address, each adapter's address, the IP and MAC values, and
 * the results of two management queries. From each hash it keeps two bytes as a short uppercase
 * fragment. It sets FirstKeyPart and ThirdKeyPart directly and adds de-duplicated fragments to
 * SecondKeyParts and FourthKeyPart. ResolveKey merges a CRC and a digest of the selector text into
 * five four-character groups and caches the result in CachedResult.
 */
using System.Management;
using System.Runtime.CompilerServices;

namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        internal partial class ColorCodec
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void CollectSystemData()
            {
                // The flag is set before any work is done. A later call therefore returns at once,
                // even if this run threw or collected nothing.
                if (SystemDataCollected)
                    return;
                SystemDataCollected = true;

                // Each fragment uses one scheme. The text is encoded with GetUnicodeEncoding and
                // passed to TransformValue, and bytes 3 and 11 of the result are formatted with
                // entry 1162, joined and uppercased. The result needs at least 12 bytes. This step
                // and the ThirdKeyPart step sit outside any try, so an exception here reaches the
                // caller with the flag already set and every later field left unfilled.
                byte[] defaultHash = (byte[])TransformValue(EncodeText(GetUnicodeEncoding(), LoadAdapterMacAddress()));
                // FirstKeyPart is overwritten rather than appended, so each run yields exactly one
                // value built from the two formatted bytes.
                FirstKeyPart = defaultHash[3].ToString(StringTable.StringLookup.GetString(1162));
                FirstKeyPart = ConcatStrings(FirstKeyPart, defaultHash[11].ToString(StringTable.StringLookup.GetString(1162)));
                FirstKeyPart = ToUpperText(FirstKeyPart);

                // This is the same two-byte fragment scheme, applied to the composite identifier.
                byte[] settingHash = (byte[])TransformValue(EncodeText(GetUnicodeEncoding(), LoadCompositeIdentifier()));
                ThirdKeyPart = settingHash[3].ToString(StringTable.StringLookup.GetString(1162));
                ThirdKeyPart = ConcatStrings(ThirdKeyPart, settingHash[11].ToString(StringTable.StringLookup.GetString(1162)));
                ThirdKeyPart = ToUpperText(ThirdKeyPart);

                try
                {
                    // A non-string result fails this cast with InvalidCastException, and the empty
                    // catch below absorbs it.
                    string providerText = (string)LoadPhysicalAddress();
                    // Only a 12-character physical address that differs from entry 1876 is used. Any
                    // other value, or an exception, adds nothing.
                    if (providerText != null
                        && GetTextLength(providerText) == 12
                        && NotEqualText(providerText, StringTable.StringLookup.GetString(1876)))
                    {
                        byte[] providerHash = (byte[])TransformValue(EncodeText(GetUnicodeEncoding(), providerText));
                        string providerPart = providerHash[3].ToString(StringTable.StringLookup.GetString(1162));
                        providerPart = (string)ConcatStrings(providerPart, providerHash[11].ToString(StringTable.StringLookup.GetString(1162)));
                        providerPart = (string)ToUpperText(providerPart);
                        // The duplicate check keeps SecondKeyParts at one entry per fragment, because
                        // the adapter loop below can produce the same fragment again.
                        if (!ListContains(SecondKeyParts, providerPart))
                            AddItem(SecondKeyParts, providerPart);
                    }
                }
                catch
                {
                }

                try
                {
                    // A failure anywhere in the adapter query is swallowed, and SecondKeyParts keeps
                    // whatever was added before it.
                    ManagementClass adapterClass = new ManagementClass(StringTable.StringLookup.GetString(1658));
                    ManagementObjectCollection adapters = (ManagementObjectCollection)GetManagementInstances(adapterClass);
                    ManagementObjectCollection.ManagementObjectEnumerator enumerator = (ManagementObjectCollection.ManagementObjectEnumerator)GetEnumeratorOf(adapters);
                    try
                    {
                        while (MoveNextItem(enumerator))
                        {
                            ManagementObject adapter = (ManagementObject)GetCurrentItem(enumerator);
                            // The per-adapter try means a faulty adapter only skips itself, and
                            // the loop goes on to the next one.
                            try
                            {
                                if (GetPropertyValue(adapter, StringTable.StringLookup.GetString(1750)) == null)
                                    continue;

                                // The address is uppercased and then stripped of entry 1774 before
                                // the length check. Values that differ only in case or in those
                                // characters therefore give the same text and the same fragment.
                                string address = (string)ReplaceText(ToUpperText(GetPropertyValue(adapter, StringTable.StringLookup.GetString(1750)).ToString()), StringTable.StringLookup.GetString(1774), "");
                                if (GetTextLength(address) != 12)
                                    continue;
                                // A value equal to entry 1876 is excluded, the same rule the
                                // physical address follows.
                                if (!NotEqualText(address, StringTable.StringLookup.GetString(1876)))
                                    continue;

                                byte[] addressHash = (byte[])TransformValue(EncodeText(GetUnicodeEncoding(), address));
                                string addressPart = addressHash[3].ToString(StringTable.StringLookup.GetString(1162));
                                addressPart = (string)ConcatStrings(addressPart, addressHash[11].ToString(StringTable.StringLookup.GetString(1162)));
                                addressPart = (string)ToUpperText(addressPart);
                                if (!ListContains(SecondKeyParts, addressPart))
                                    AddItem(SecondKeyParts, addressPart);
                            }
                            catch
                            {
                            }
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed here even when MoveNextItem or the loop body
                        // throws.
                        if (enumerator != null)
                            DisposeResource(enumerator);
                    }
                }
                catch
                {
                }

                // A single try covers the IP address, fallback MAC and MAC address parts and both
                // queries. An exception in an earlier step skips every later step in this block.
                try
                {
                    // LoadIpAddress is hashed with the same scheme. Its fragment goes first in
                    // FourthKeyPart, ahead of the fallback MAC and MAC fragments.
                    byte[] array3 = (byte[])TransformValue(EncodeText(GetUnicodeEncoding(), LoadIpAddress()));
                    string text12 = array3[3].ToString(StringTable.StringLookup.GetString(1162));
                    text12 = (string)ConcatStrings(text12, array3[11].ToString(StringTable.StringLookup.GetString(1162)));
                    text12 = (string)ToUpperText(text12);
                    // The IP address and MAC address fragments go into FourthKeyPart, not
                    // SecondKeyParts. The duplicate check stops equal fragments from adding twice.
                    if (!ListContains(FourthKeyPart, text12))
                        AddItem(FourthKeyPart, text12);

                    // If LoadIpAddress threw above, this step and all the query results are never
                    // reached.
                    byte[] array4 = (byte[])TransformValue(EncodeText(GetUnicodeEncoding(), LoadFallbackMacAddress()));
                    string text13 = array4[3].ToString(StringTable.StringLookup.GetString(1162));
                    text13 = (string)ConcatStrings(text13, array4[11].ToString(StringTable.StringLookup.GetString(1162)));
                    text13 = (string)ToUpperText(text13);
                    if (!ListContains(FourthKeyPart, text13))
                        AddItem(FourthKeyPart, text13);

                    byte[] array5 = (byte[])TransformValue(EncodeText(GetUnicodeEncoding(), LoadMacAddress()));
                    string text14 = array5[3].ToString(StringTable.StringLookup.GetString(1162));
                    text14 = (string)ConcatStrings(text14, array5[11].ToString(StringTable.StringLookup.GetString(1162)));
                    text14 = (string)ToUpperText(text14);
                    if (!ListContains(FourthKeyPart, text14))
                        AddItem(FourthKeyPart, text14);

                    // This inner try keeps the three fragments already added when either
                    // management query fails.
                    try
                    {
                        // The first query is built from entry 1358. A result is used only if
                        // property 1420 is present, and property 1306 is present and differs from
                        // both entry 1336 and entry 1346.
                        ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(StringTable.StringLookup.GetString(1358));
                        ManagementObjectCollection.ManagementObjectEnumerator enumerator2 = (ManagementObjectCollection.ManagementObjectEnumerator)GetEnumeratorOf(RunManagementQuery(managementObjectSearcher));
                        try
                        {
                            while (MoveNextItem(enumerator2))
                            {
                                ManagementObject configuration = (ManagementObject)GetCurrentItem(enumerator2);

                                if (GetPropertyValue(configuration, StringTable.StringLookup.GetString(1420)) == null)
                                    continue;
                                if (GetPropertyValue(configuration, StringTable.StringLookup.GetString(1306)) == null)
                                    continue;
                                if (!NotEqualText(GetPropertyValue(configuration, StringTable.StringLookup.GetString(1306)).ToString(), StringTable.StringLookup.GetString(1336)))
                                    continue;
                                if (!NotEqualText(GetPropertyValue(configuration, StringTable.StringLookup.GetString(1306)).ToString(), StringTable.StringLookup.GetString(1346)))
                                    continue;

                                // A result is rejected only when property 1262 exists and equals
                                // entry 1440. A result that lacks property 1262 stays accepted.
                                bool accepted = true;
                                if (GetPropertyValue(configuration, StringTable.StringLookup.GetString(1262)) != null
                                    && EqualsText(GetPropertyValue(configuration, StringTable.StringLookup.GetString(1262)).ToString(), StringTable.StringLookup.GetString(1440)))
                                    accepted = false;
                                if (!accepted)
                                    continue;

                                if (GetPropertyValue(configuration, StringTable.StringLookup.GetString(1474)) == null)
                                    continue;
                                object value = GetPropertyValue(configuration, StringTable.StringLookup.GetString(1474));
                                if (value == null)
                                    continue;
                                // The value is trimmed before the empty check, so a value made
                                // only of whitespace is skipped.
                                if (EqualsText(TrimText(value.ToString()), string.Empty))
                                    continue;
                                // This check uses the first character of the untrimmed value, so a
                                // leading space moves the compared position away from the real
                                // text.
                                if (GetCharAt(value.ToString(), 0) == ToCharValue(31))
                                    continue;

                                // The trimmed text is what gets hashed, so surrounding whitespace
                                // never changes the fragment.
                                string text15 = (string)TrimText(value.ToString());
                                if (GetTextLength(text15) <= 0)
                                    continue;

                                byte[] valueHash = (byte[])TransformValue(EncodeText(GetUnicodeEncoding(), text15));
                                text15 = valueHash[3].ToString(StringTable.StringLookup.GetString(1162));
                                text15 = (string)ConcatStrings(text15, valueHash[11].ToString(StringTable.StringLookup.GetString(1162)));
                                text15 = (string)ToUpperText(text15);
                                // A fragment already in FourthKeyPart is skipped. It may have come
                                // from the IP and MAC steps or from an earlier result.
                                if (ListContains(FourthKeyPart, text15))
                                    continue;
                                AddItem(FourthKeyPart, text15);
                            }
                        }
                        finally
                        {
                            if (enumerator2 != null)
                                DisposeResource(enumerator2);
                        }

                        // The second query, built from entry 1502, reads the same property 1474.
                        // It differs from the first in two ways: the empty check runs on the
                        // untrimmed value, and entry 576 is removed after trimming. A value made
                        // only of those characters becomes empty and is dropped by the length
                        // check.
                        managementObjectSearcher = new ManagementObjectSearcher(StringTable.StringLookup.GetString(1502));
                        ManagementObjectCollection managementObjectCollection4 = (ManagementObjectCollection)RunManagementQuery(managementObjectSearcher);
                        ManagementObjectCollection.ManagementObjectEnumerator enumerator3 = (ManagementObjectCollection.ManagementObjectEnumerator)GetEnumeratorOf(managementObjectCollection4);
                        try
                        {
                            while (MoveNextItem(enumerator3))
                            {
                                ManagementObject item = (ManagementObject)GetCurrentItem(enumerator3);

                                if (GetPropertyValue(item, StringTable.StringLookup.GetString(1474)) == null)
                                    continue;
                                object value = GetPropertyValue(item, StringTable.StringLookup.GetString(1474));
                                if (value == null)
                                    continue;
                                if (EqualsText(value.ToString(), string.Empty))
                                    continue;
                                if (GetCharAt(value.ToString(), 0) == ToCharValue(31))
                                    continue;

                                string text16 = (string)ReplaceText(TrimText(value.ToString()), StringTable.StringLookup.GetString(576), "");
                                if (GetTextLength(text16) <= 0)
                                    continue;

                                byte[] valueHash = (byte[])TransformValue(EncodeText(GetUnicodeEncoding(), text16));
                                text16 = valueHash[3].ToString(StringTable.StringLookup.GetString(1162));
                                text16 = (string)ConcatStrings(text16, valueHash[11].ToString(StringTable.StringLookup.GetString(1162)));
                                text16 = (string)ToUpperText(text16);
                                if (ListContains(FourthKeyPart, text16))
                                    continue;
                                AddItem(FourthKeyPart, text16);
                            }
                        }
                        finally
                        {
                            // The enumerator is disposed even if hashing a value throws partway
                            // through the loop.
                            if (enumerator3 != null)
                                DisposeResource(enumerator3);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// A non-empty CachedResult is returned at once. A successful key and the entry-1904
            /// fallback are both stored there, so the work below runs only until one of them is
            /// set.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static string ResolveKey()
            {
                if (GetTextLength(CachedResult) > 0)
                    return (string)CachedResult;

                try
                {
                    // e holds the flag result only until ComputeCrc32 has used it. It is then
                    // reused to build the key.
                    string e = (string)GetSelectorText(true, true, true, false);
                    // o is the digest of the selector text and w is its CRC. Both are taken from
                    // the same e before it is cleared.
                    byte[] o = (byte[])ComputeTextDigest(e);
                    // EnsureCrcTable is kept ahead of ComputeCrc32, on every call that reaches
                    // this point.
                    EnsureCrcTable();
                    byte[] w = (byte[])ComputeCrc32(e);

                    e = "";
                    // The CRC bytes are appended first and the digest bytes after them, each
                    // formatted with entry 1162. Swapping the loops would change every key
                    // produced.
                    for (int x = 0; x < w.Length; x++)
                        e = (string)ConcatStrings(e, w[x].ToString(StringTable.StringLookup.GetString(1162)));
                    for (int y = 0; y < o.Length; y++)
                        e = (string)ConcatStrings(e, o[y].ToString(StringTable.StringLookup.GetString(1162)));

                    // Only the first 20 characters are kept, which is exactly the five groups of
                    // four below. A failure here or in any earlier step lands in the catch.
                    e = (string)SubstringOf(e, 0, 20);

                    // For e = "0123456789ABCDEFGHIJ", the nine entries are "0123", sep, "4567",
                    // sep, "89AB", sep, "CDEF", sep, "GHIJ", where sep is entry 1156.
                    string[] z = new string[9];
                    z[0] = (string)SubstringOf(e, 0, 4);
                    z[1] = StringTable.StringLookup.GetString(1156);
                    z[2] = (string)SubstringOf(e, 4, 4);
                    z[3] = StringTable.StringLookup.GetString(1156);
                    z[4] = (string)SubstringOf(e, 8, 4);
                    z[5] = StringTable.StringLookup.GetString(1156);
                    z[6] = (string)SubstringOf(e, 12, 4);
                    z[7] = StringTable.StringLookup.GetString(1156);
                    z[8] = (string)SubstringOf(e, 16, 4);

                    e = (string)ConcatArray(z);
                    CachedResult = e;
                }
                catch
                {
                    // The fallback is cached too. While its length is above zero, later calls
                    // return it without trying the computation again.
                    CachedResult = StringTable.StringLookup.GetString(1904);
                }

                return (string)CachedResult;
            }
        }
    }
}
