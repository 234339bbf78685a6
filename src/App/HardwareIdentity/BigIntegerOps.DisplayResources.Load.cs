using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;

namespace App.HardwareIdentity
{
	internal sealed partial class BigIntegerOps
	{
		internal sealed partial class DisplayResources
		{
			public void ReadPayload(string path)
			{
				FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
				SetStreamPosition(file, 0L);
				byte[] content = new byte[GetStreamLength(file)];
				ReadFromStream(file, content, 0, content.Length);
				CsvWriter.CloseStream(file);
				MemoryStream input = new MemoryStream();
				WriteToStream(input, content, 0, content.Length);
				BigIntegerOps ops = new BigIntegerOps();
				// Decoding always passes true as the second argument, as every other load path
				// here does.
				byte[] decoded = (byte[])RunSecondTransform(ops, input, true);
				MemoryStream output = new MemoryStream(decoded.Length);
				// The position is reset to zero after the stream is created and again after
				// writing, so the reader starts at the first decoded byte.
				SetStreamPosition(output, 0L);
				WriteToStream(output, decoded, 0, decoded.Length);
				SetStreamPosition(output, 0L);
				ChunkReader reader = new ChunkReader((Stream)output);
				CsvWriter.CloseStream(output);
				ReadLicense(reader);
				// Only non-empty values are rewritten with the path, so empty settings stay empty.
				// All six fields follow the same rule.
				if (ColorCodec.GetTextLength(PrefixText) > 0)
				{
					PrefixText = UnwrapValue(path, (string)PrefixText);
				}
				if (ColorCodec.GetTextLength(FirstMarker) > 0)
				{
					FirstMarker = UnwrapValue(path, (string)FirstMarker);
				}
				if (ColorCodec.GetTextLength(NameText) > 0)
				{
					NameText = UnwrapValue(path, (string)NameText);
				}
				if (ColorCodec.GetTextLength(TagText) > 0)
				{
					TagText = UnwrapValue(path, (string)TagText);
				}
				if (ColorCodec.GetTextLength(FourthMarker) > 0)
				{
					FourthMarker = UnwrapValue(path, (string)FourthMarker);
				}
				if (ColorCodec.GetTextLength(FifthMarker) > 0)
				{
					FifthMarker = UnwrapValue(path, (string)FifthMarker);
				}
			}

			/// <summary>
			/// This is the same decode-then-read sequence as ReadPayload, but for a buffer already
			/// in memory and without path rewriting.
			/// </summary>
			public void DecompressBuffer(byte[] buffer)
			{
				MemoryStream input = new MemoryStream();
				WriteToStream(input, buffer, 0, buffer.Length);
				BigIntegerOps ops = new BigIntegerOps();
				byte[] decoded = (byte[])RunSecondTransform(ops, input, true);
				MemoryStream output = new MemoryStream(decoded.Length);
				SetStreamPosition(output, 0L);
				WriteToStream(output, decoded, 0, decoded.Length);
				SetStreamPosition(output, 0L);
				ChunkReader reader = new ChunkReader((Stream)output);
				CsvWriter.CloseStream(output);
				ReadLicense(reader);
			}

			public void ProcessPayload(byte[] payload, bool signed, DisplayResources owner)
			{
				if (signed)
				{
					MemoryStream input = new MemoryStream();
					WriteToStream(input, payload, 0, payload.Length);
					BigIntegerOps ops = new BigIntegerOps();
					byte[] decoded = (byte[])RunSecondTransform(ops, input, true);
					MemoryStream output = new MemoryStream(decoded.Length);
					SetStreamPosition(output, 0L);
					WriteToStream(output, decoded, 0, decoded.Length);
					SetStreamPosition(output, 0L);
					ChunkReader reader = new ChunkReader((Stream)output);
					CsvWriter.CloseStream(output);
					// The group and both fields are looked up by string table ids. A missing group
					// or field fails inside this block, and only the callers' catch blocks turn
					// that into a key reset.
					ElementGroup group = (ElementGroup)FindGroup(GetGroups(reader), StringTable.StringLookup.GetString(12018));
					byte[] content = (byte[])DecodeBase64(GetGroupValue(group, StringTable.StringLookup.GetString(12066)));
					byte[] signature = (byte[])DecodeBase64(GetGroupValue(group, StringTable.StringLookup.GetString(12096)));
					// The signature is checked with the key holder of owner, not of this instance,
					// so one owner's key can vouch for payloads loaded into other instances.
					if (VerifySignature(UnwrapHolder(owner.Fallback), content, signature))
					{
						// On success the verified inner content is processed again with signed
						// false. That branch never recurses, so nesting stops after one level.
						ProcessPayload(content, false, owner);
					}
					else
					{
						// On a failed check, any existing key algorithm is cleared before its
						// holder is replaced. This drops key material instead of leaving it for
						// the collector.
						if (Fallback != null && UnwrapHolder(Fallback) != null)
						{
							ClearAlgorithm(UnwrapHolder(Fallback));
						}
						Fallback = new Builder();
					}
					// LoadedAsSigned is set to true even when verification failed, so it records which
					// path ran, not whether the signature passed.
					LoadedAsSigned = signed;
				}
				else
				{
					MemoryStream input = new MemoryStream();
					WriteToStream(input, payload, 0, payload.Length);
					BigIntegerOps ops = new BigIntegerOps();
					byte[] decoded = (byte[])RunSecondTransform(ops, input, true);
					MemoryStream output = new MemoryStream(decoded.Length);
					SetStreamPosition(output, 0L);
					WriteToStream(output, decoded, 0, decoded.Length);
					SetStreamPosition(output, 0L);
					ChunkReader reader = new ChunkReader((Stream)output);
					CsvWriter.CloseStream(output);
					// Unsigned payloads are only decoded and validated; no signature is checked on
					// this path.
					Validate(reader);
					LoadedAsSigned = signed;
				}
			}

			public ChunkReader CreateReader(byte[] buffer)
			{
				MemoryStream input = new MemoryStream();
				WriteToStream(input, buffer, 0, buffer.Length);
				BigIntegerOps ops = new BigIntegerOps();
				byte[] decoded = (byte[])RunSecondTransform(ops, input, true);
				MemoryStream output = new MemoryStream(decoded.Length);
				SetStreamPosition(output, 0L);
				WriteToStream(output, decoded, 0, decoded.Length);
				SetStreamPosition(output, 0L);
				// The output stream is left open here because the returned reader still reads from
				// it.
				ChunkReader reader = new ChunkReader((Stream)output);
				return reader;
			}

			public void LoadFile(string path, bool signed, DisplayResources owner)
			{
				// The buffer stays null if the file cannot be opened; it is not used after the
				// catch.
				byte[] content = default;
				try
				{
					FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
					SetStreamPosition(file, 0L);
					content = new byte[GetStreamLength(file)];
					ReadFromStream(file, content, 0, content.Length);
					CsvWriter.CloseStream(file);
					ProcessPayload(content, signed, owner);
				}
				catch
				{
					if (Fallback != null && UnwrapHolder(Fallback) != null)
					{
						ClearAlgorithm(UnwrapHolder(Fallback));
					}
					Fallback = new Builder();
				}
			}

			public void ProcessSafely(byte[] payload, bool signed, DisplayResources owner)
			{
				try
				{
					ProcessPayload(payload, signed, owner);
				}
				catch
				{
					if (Fallback != null && UnwrapHolder(Fallback) != null)
					{
						ClearAlgorithm(UnwrapHolder(Fallback));
					}
					Fallback = new Builder();
				}
			}

			public ChunkReader ReadFileReader(string path)
			{
				FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
				SetStreamPosition(file, 0L);
				byte[] content = new byte[GetStreamLength(file)];
				ReadFromStream(file, content, 0, content.Length);
				CsvWriter.CloseStream(file);
				return CreateReader(content);
			}

			public void ApplyPathReplacements(string path)
			{
				// This overload reads the chunks straight from the path, with no decoding step,
				// unlike ReadPayload.
				ReadLicense(new ChunkReader(path));
				if (ColorCodec.GetTextLength(PrefixText) > 0)
				{
					PrefixText = UnwrapValue(path, (string)PrefixText);
				}
				if (ColorCodec.GetTextLength(FirstMarker) > 0)
				{
					FirstMarker = UnwrapValue(path, (string)FirstMarker);
				}
				if (ColorCodec.GetTextLength(NameText) > 0)
				{
					NameText = UnwrapValue(path, (string)NameText);
				}
				if (ColorCodec.GetTextLength(TagText) > 0)
				{
					TagText = UnwrapValue(path, (string)TagText);
				}
				if (ColorCodec.GetTextLength(FourthMarker) > 0)
				{
					FourthMarker = UnwrapValue(path, (string)FourthMarker);
				}
				if (ColorCodec.GetTextLength(FifthMarker) > 0)
				{
					FifthMarker = UnwrapValue(path, (string)FifthMarker);
				}
			}

			internal static void Bootstrap()
			{
				global::Bootstrap.Initializer.Prepare();
			}

			internal static DateTime CurrentTime()
			{
				// This returns local time, not UTC, so results shift with the machine's time zone.
				return DateTime.Now;
			}

			internal static Color DefaultColor()
			{
				return Color.White;
			}

			internal static Color ColorFromRgb(int red, int green, int blue)
			{
				return Color.FromArgb(red, green, blue);
			}

			internal static bool AlwaysTrue() => true;

			internal static bool AlwaysFalse() => false;

			/// <summary>
			/// These casts throw InvalidCastException when given an object of the wrong type,
			/// because no check is made first.
			/// </summary>
			internal static object UnwrapHolder(object holder) => ((Builder)holder).CurrentCipher();

			internal static void ClearAlgorithm(object algorithm) => ((AsymmetricAlgorithm)algorithm).Clear();

			internal static object SetGroupEntry(object group, object key, object value, object comment) => ((ElementGroup)group).SetCommentedElement((string)key, (string)value, (string)comment);

			internal static object ReadHolderValue(object holder) => ((Builder)holder).KeyBytes();

			internal static object ConcatStrings(object first, object second)
			{
				return string.Concat((string)first, (string)second);
			}

			internal static object ReadHolderName(object holder) => ((Builder)holder).ExportKeyText();

			internal static object GetTableEnumerator(object table) => ((Hashtable)table).GetEnumerator();

			internal static object GetEntryKey(object enumerator) => ((IDictionaryEnumerator)enumerator).Key;

			internal static object ReplaceText(object text, object oldValue, object newValue) => ((string)text).Replace((string)oldValue, (string)newValue);

			internal static object GetEntryValue(object enumerator) => ((IDictionaryEnumerator)enumerator).Value;

			internal static object ConcatAll(object parts)
			{
				return string.Concat((string[])parts);
			}
		}
	}
}
