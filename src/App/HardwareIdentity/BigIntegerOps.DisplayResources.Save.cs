/*
 * Resolves stored path values against a base file's folder, and saves a document so that its path
 * fields are written relative to the target file. UnwrapValue keeps values that start with '<' or
 * are already rooted, and joins any other value to the base path's directory. WriteDocument
 * snapshots six text fields, rewrites the non-empty ones as paths relative to the target, writes
 * the output, then puts the snapshots back.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace App.HardwareIdentity {
    internal sealed partial class BigIntegerOps {
        internal sealed partial class DisplayResources {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string UnwrapValue(string basePath, string value) {
                string result;
                try {
                    // A leading '<' marks a value that is returned unchanged, without any path
                    // handling.
                    if (value != null && ColorCodec.GetTextLength(value) > 0 && ColorCodec.GetCharAt(value, 0) == '<') {
                        result = value;
                    } else if (IsPathRooted(ReplaceText(ReplaceText(value, StringTable.StringLookup.GetString(12134), ""), StringTable.StringLookup.GetString(12140), ""))) {
                        result = value;
                    } else {
                        // Example: basePath "C:\docs\a.rep" and value "img.png" give
                        // "C:\docs\img.png".
                        result = (string)CsvWriter.ConcatThreeObjects(GetDirectoryName(basePath), '\\', value);
                    }
                } catch {
                    // Any exception while testing or joining falls back to the value exactly as
                    // given.
                    result = value;
                }
                return result;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteDocument(string path, bool writeRawData) {
                string savedPrefix = (string)PrefixText;
                string savedFirst = (string)FirstMarker;
                string savedName = (string)NameText;
                string savedTag = (string)TagText;
                string savedFourth = (string)FourthMarker;
                // The field is trimmed before its snapshot is taken, so the trimmed text is what
                // gets restored afterwards.
                FifthMarker = ColorCodec.TrimText(FifthMarker);
                string savedFifth = (string)FifthMarker;

                if (ColorCodec.GetTextLength(PrefixText) > 0) {
                    PrefixText = GetRelativePath(path, (string)PrefixText);
                }
                if (ColorCodec.GetTextLength(FirstMarker) > 0) {
                    FirstMarker = GetRelativePath(path, (string)FirstMarker);
                }
                if (ColorCodec.GetTextLength(NameText) > 0) {
                    NameText = GetRelativePath(path, (string)NameText);
                }
                if (ColorCodec.GetTextLength(TagText) > 0) {
                    TagText = GetRelativePath(path, (string)TagText);
                }
                if (ColorCodec.GetTextLength(FifthMarker) > 0) {
                    FifthMarker = GetRelativePath(path, (string)FifthMarker);
                }
                if (ColorCodec.GetTextLength(FourthMarker) > 0) {
                    FourthMarker = GetRelativePath(path, (string)FourthMarker);
                }

                // True writes the encoded byte form through a newly created stream; false saves
                // the text report built with both flags off.
                if (writeRawData) {
                    byte[] data = BuildEncodedReport();
                    FileStream stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                    try {
                        WriteToStream(stream, data, 0, data.Length);
                    } finally {
                        CsvWriter.CloseStream(stream);
                    }
                } else {
                    SaveReportToPath(BuildReport(false, false), path);
                }

                // The original values are restored only when the write returns normally; if it
                // throws, the fields keep their relative form.
                PrefixText = savedPrefix;
                FirstMarker = savedFirst;
                FourthMarker = savedFourth;
                FifthMarker = savedFifth;
                NameText = savedName;
                TagText = savedTag;
            }
        }
    }
}
