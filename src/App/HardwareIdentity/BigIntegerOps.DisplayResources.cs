using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace App.HardwareIdentity
{
	internal sealed partial class BigIntegerOps
	{
		internal sealed partial class DisplayResources
		{
			internal object PrefixText;

			internal object FirstMarker;

			internal object NameText;

			internal object TagText;

			internal object FourthMarker;

			internal object FifthMarker;

			/// <summary>
			/// The key holder that vouches for signed payloads. A new one holds no key, so every
			/// signature check on it fails.
			/// </summary>
			internal Builder Fallback;

			/// <summary>
			/// True after the signed path of ProcessPayload ran, false after the unsigned one.
			/// </summary>
			internal bool LoadedAsSigned;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public DisplayResources()
			{
				// Entries start empty, not null: the callers read their length without a null
				// check.
				PrefixText = "";
				FirstMarker = "";
				NameText = "";
				TagText = "";
				FourthMarker = "";
				FifthMarker = "";
				Fallback = new Builder();
			}

			/// <summary>
			/// Builds the document that holds the six entries in one group named after this
			/// class, each under its field's name. The flags add the key holder's key text and key
			/// bytes (Base64); with no key loaded these throw.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public ChunkReader BuildReport(bool includeKeyText, bool includeKeyBytes)
			{
				ChunkReader report = new ChunkReader();
				ElementGroup group = new ElementGroup(nameof(DisplayResources));
				SetGroupEntry(group, nameof(PrefixText), PrefixText, "");
				SetGroupEntry(group, nameof(FirstMarker), FirstMarker, "");
				SetGroupEntry(group, nameof(NameText), NameText, "");
				SetGroupEntry(group, nameof(TagText), TagText, "");
				SetGroupEntry(group, nameof(FourthMarker), FourthMarker, "");
				SetGroupEntry(group, nameof(FifthMarker), FifthMarker, "");
				if (includeKeyText)
				{
					SetGroupEntry(group, nameof(Builder.ExportKeyText), ReadHolderName(Fallback), "");
				}
				if (includeKeyBytes)
				{
					SetGroupEntry(group, nameof(Builder.KeyBytes), Convert.ToBase64String((byte[])ReadHolderValue(Fallback)), "");
				}
				AddGroup(GetGroups(report), group);
				return report;
			}

			/// <summary>
			/// Reads the six entries from the document's group. An entry, or the whole group,
			/// that is missing reads as empty.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ReadLicense(ChunkReader reader)
			{
				object group = FindGroup(GetGroups(reader), nameof(DisplayResources));
				PrefixText = ReadEntry(group, nameof(PrefixText));
				FirstMarker = ReadEntry(group, nameof(FirstMarker));
				NameText = ReadEntry(group, nameof(NameText));
				TagText = ReadEntry(group, nameof(TagText));
				FourthMarker = ReadEntry(group, nameof(FourthMarker));
				FifthMarker = ReadEntry(group, nameof(FifthMarker));
			}

			/// <summary>
			/// Reads the entries of a decoded payload, which must hold the group; a payload
			/// without it throws, and the callers' catch blocks turn that into a key reset.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Validate(ChunkReader reader)
			{
				if (FindGroup(GetGroups(reader), nameof(DisplayResources)) == null)
				{
					throw new InvalidDataException();
				}
				ReadLicense(reader);
			}

			/// <summary>
			/// The document of BuildReport(false, false), saved as text and encoded with the
			/// transform that ReadPayload and the other loaders decode.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public byte[] BuildEncodedReport()
			{
				MemoryStream text = new MemoryStream();
				StreamWriter writer = new StreamWriter(text);
				SaveReport(BuildReport(false, false), writer);
				byte[] data = text.ToArray();
				MemoryStream input = new MemoryStream();
				WriteToStream(input, data, 0, data.Length);
				return (byte[])EncodeDocument(new BigIntegerOps(), input, true);
			}

			/// <summary>
			/// The path of value relative to the folder of basePath, with backslashes, for
			/// UnwrapValue to join back. A value that is not a rooted path (such as one starting
			/// with '&lt;'), one with no folder in common with basePath, or one the path calls
			/// reject stays as it is.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static string GetRelativePath(string basePath, string value)
			{
				try
				{
					if (ColorCodec.GetCharAt(value, 0) == '<' || !IsPathRooted(value))
					{
						return value;
					}
					char[] separators = new char[] { '\\', '/' };
					string[] from = ((string)GetDirectoryName(Path.GetFullPath(basePath))).Split(separators, StringSplitOptions.RemoveEmptyEntries);
					string[] to = value.Split(separators, StringSplitOptions.RemoveEmptyEntries);
					int common = 0;
					while (common < from.Length && common < to.Length && string.Equals(from[common], to[common], StringComparison.OrdinalIgnoreCase))
					{
						common++;
					}
					if (common == 0)
					{
						return value;
					}
					string[] parts = new string[from.Length - common + to.Length - common];
					for (int i = 0; i < from.Length - common; i++)
					{
						parts[i] = "..";
					}
					Array.Copy(to, common, parts, from.Length - common, to.Length - common);
					return string.Join("\\", parts);
				}
				catch
				{
					return value;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadEntry(object group, object key) => group == null ? "" : (GetGroupValue(group, key) ?? "");

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SaveReport(object report, object writer)
			{
				((ChunkReader)report).Save((TextWriter)writer);
				((TextWriter)writer).Flush();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SaveReportToPath(object report, object path)
			{
				StreamWriter writer = new StreamWriter((string)path);
				SaveReport(report, writer);
				writer.Close();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsPathRooted(object path) => Path.IsPathRooted((string)path);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetDirectoryName(object path) => Path.GetDirectoryName((string)path);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void WriteToStream(object stream, object buffer, int offset, int count) => ((Stream)stream).Write((byte[])buffer, offset, count);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int ReadFromStream(object stream, object buffer, int offset, int count) => ((Stream)stream).Read((byte[])buffer, offset, count);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static long GetStreamLength(object stream) => ((Stream)stream).Length;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object EncodeDocument(object instance, object stream, bool flag) => ((BigIntegerOps)instance).CompressStream((MemoryStream)stream, flag);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object FindGroup(object groups, object name) => ((ElementGroupCollection)groups)[(string)name];

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetGroupValue(object group, object key) => ((ElementGroup)group).GetValue((string)key);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool VerifySignature(object cipher, object content, object signature) => ((RsaCipher)cipher).VerifyEncodedHash((byte[])content, (byte[])signature);
		}

		/// <summary>
		/// Holds the RSA key that signed licence payloads are checked with. This source has no
		/// licence key: a new holder's cipher has none, so no signature verifies with it.
		/// </summary>
		internal sealed class Builder
		{
			private object cipher;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public Builder()
			{
				cipher = new RsaCipher();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public object CurrentCipher() => cipher;

			/// <summary>
			/// The public key's modulus; throws while no key is loaded.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public byte[] KeyBytes() => ((RSA)cipher).ExportParameters(false).Modulus;

			/// <summary>
			/// The public key as XML text; throws while no key is loaded.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string ExportKeyText() => ((AsymmetricAlgorithm)cipher).ToXmlString(false);
		}
	}
}
