/*
 * Reads hardware details through WMI and converts bytes and dates to and from text codes.
 * CollectInventory queries three management classes, reads only the first instance of each, and
 * copies chosen properties into named groups of one inventory. An error in one query is swallowed,
 * so the later queries still run. The other methods load bytes into a MemoryStream, rewind it to
 * position 0, pass it with a new BigIntegerOps instance to a transform helper, and format the
 * result as text.
 */
using System;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using StringTable;

namespace App.HardwareIdentity
{
	internal sealed partial class BigIntegerOps
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ChunkReader CollectInventory()
		{
			ChunkReader inventory = new ChunkReader();
			// These two variables are reassigned by each of the three queries below, not kept per
			// query.
			ManagementObjectCollection managementObjectCollection = null;
			ManagementClass managementClass = null;
			try
			{
				managementClass = new ManagementClass(StringLookup.GetString(894));
				managementObjectCollection = managementClass.GetInstances();
				using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = managementObjectCollection.GetEnumerator())
				{
					// Only the first instance is used; an empty collection adds no group for this
					// class.
					if (enumerator.MoveNext())
					{
						ManagementObject managementObject = (ManagementObject)enumerator.Current;
						ElementGroup group = new ElementGroup(StringLookup.GetString(918));
						AddProperty(group, managementObject, StringLookup.GetString(930));
						AddProperty(group, managementObject, StringLookup.GetString(958));
						AddProperty(group, managementObject, StringLookup.GetString(976));
						// The group is added only after all its properties are read, so an
						// exception partway through drops the whole group.
						AddGroup(GetGroups(inventory), group);
					}
				}
			}
			catch
			{
			}
			// The empty catch above means a failed first query only loses its own group, and this
			// query still runs.
			try
			{
				managementClass = new ManagementClass(StringLookup.GetString(1014));
				managementObjectCollection = managementClass.GetInstances();
				using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = managementObjectCollection.GetEnumerator())
				{
					if (enumerator.MoveNext())
					{
						ManagementObject managementObject = (ManagementObject)enumerator.Current;
						ElementGroup group = new ElementGroup(StringLookup.GetString(1048));
						AddProperty(group, managementObject, StringLookup.GetString(930));
						AddGroup(GetGroups(inventory), group);
					}
				}
			}
			catch
			{
			}
			try
			{
				managementClass = new ManagementClass(StringLookup.GetString(1062));
				managementObjectCollection = managementClass.GetInstances();
				using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = managementObjectCollection.GetEnumerator())
				{
					if (enumerator.MoveNext())
					{
						ManagementObject managementObject = (ManagementObject)enumerator.Current;
						ElementGroup group = new ElementGroup(StringLookup.GetString(1096));
						AddProperty(group, managementObject, StringLookup.GetString(930));
						AddProperty(group, managementObject, StringLookup.GetString(1118));
						AddProperty(group, managementObject, StringLookup.GetString(1130));
						AddGroup(GetGroups(inventory), group);
					}
				}
			}
			catch
			{
			}
			return inventory;
		}

		/// <summary>
		/// A null property value is stored as an empty string, so the entry still exists; the last
		/// argument is always empty here.
		/// </summary>
		private static void AddProperty(ElementGroup group, ManagementObject source, string name)
		{
			// An unknown property name makes this lookup throw, which ends the caller's try block
			// for that class.
			object value = source.Properties[name].Value;
			if (value == null)
			{
				DisplayResources.SetGroupEntry(group, name, "", "");
			}
			else
			{
				DisplayResources.SetGroupEntry(group, name, value.ToString(), "");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetHardwareCode()
		{
			byte[] array = BuildHardwareReport();
			string text = "";
			for (int i = 0; i < array.Length; i++)
			{
				// Bytes are joined with no separator, so reading the text back depends on each
				// byte having a fixed width.
				text = string.Concat(text, array[i].ToString(StringLookup.GetString(1798)));
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncodeDateCode(DateTime idt)
		{
			byte[] array = new byte[4];
			// The year is formatted, then split into characters 0–1 and 2–3, and each pair is
			// parsed into its own byte.
			array[0] = ParseByteText(SliceString(idt.Year.ToString(StringLookup.GetString(1806)), 0, 2));
			array[1] = ParseByteText(SliceString(idt.Year.ToString(StringLookup.GetString(1806)), 2, 2));
			array[2] = IntToByte(idt.Month);
			array[3] = IntToByte(idt.Day);
			return (string)EncodeDateBytes(array);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DateTime DecodeDateCode(object ystr)
		{
			string text = (string)ystr;
			// The text is read in three-character slices, so 12 characters give 4 bytes; leftover
			// characters past a multiple of 3 are ignored.
			byte[] array = new byte[text.Length / 3];
			for (int i = 0; i < text.Length / 3; i++)
			{
				array[i] = ParseByteText(SliceString(ystr, i * 3, 3));
			}
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			// After Write the position is at the end of the stream; rewinding lets the transform
			// read the bytes from the start.
			SetStreamPosition(memoryStream, 0L);
			BigIntegerOps ops = new BigIntegerOps();
			array = (byte[])RunFirstTransform(ops, memoryStream, true);
			// The first two bytes are formatted and joined back into the year, and bytes 2 and 3
			// give month and day. The transform must return at least four bytes, and values out of
			// range make the DateTime constructor throw.
			return new DateTime(ParseIntText(string.Concat(array[0].ToString(StringLookup.GetString(1814)), array[1].ToString(StringLookup.GetString(1814)))), array[2], array[3]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string BytesToText(object @byte)
		{
			string result = "";
			for (int i = 0; i < ((Array)@byte).Length; i++)
			{
				result = string.Concat(result, ((byte[])@byte)[i].ToString(StringLookup.GetString(1798)));
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DecompressToText(object @byte)
		{
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write((byte[])@byte, 0, ((Array)@byte).Length);
			SetStreamPosition(memoryStream, 0L);
			BigIntegerOps ops = new BigIntegerOps();
			return (string)FormatBytesAsText(RunSecondTransform(ops, memoryStream, true));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DecryptToText(object str, object key)
		{
			string text = (string)str;
			byte[] array = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				// Each character becomes one byte through IntToByte, so the byte array has the
				// same length as the text.
				array[i] = IntToByte(text[i]);
			}
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			SetStreamPosition(memoryStream, 0L);
			BigIntegerOps ops = new BigIntegerOps();
			byte[] result = (byte[])RunThirdTransform(ops, memoryStream, key, true);
			// Unlike EncryptToText, the transformed string is passed through HashSha256Base64
			// before it is returned.
			return (string)HashSha256Base64(BytesToString(result));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncryptToText(object str, object key)
		{
			string text = (string)str;
			byte[] array = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				array[i] = IntToByte(text[i]);
			}
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			SetStreamPosition(memoryStream, 0L);
			BigIntegerOps ops = new BigIntegerOps();
			byte[] result = (byte[])RunThirdTransform(ops, memoryStream, key, true);
			return (string)BytesToString(result);
		}
	}
}
