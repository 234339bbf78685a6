using System;
using System.IO;
using System.Text;

namespace App.HardwareIdentity {
    internal sealed partial class BigIntegerOps {
        /// <summary>
        /// Reads delimited key/value text from a file or a <see cref="TextReader"/>.
        /// </summary>
        internal partial class DelimitedReader : IDisposable {
            public void SetIsBuffering(bool value) => isBuffering = value;

            public ReaderState GetState() => state;

            public bool GetAtEnd() => atEnd;

            public void SetAtEnd(bool value) => atEnd = value;

            public bool GetIsFieldComplete() => isFieldComplete;

            public void SetIsFieldComplete(bool value) => isFieldComplete = value;

            /// <summary>
            /// Opens the file at the given path for reading.
            /// </summary>
            public DelimitedReader(string path) {
                lineNumber = 1;
                linePosition = 1;
                kind = ElementKind.Start;
                nameBuilder = new StringBuilder();
                valueBuilder = new StringBuilder();
                commentBuilder = new StringBuilder();
                state = ReaderState.Ready;
                isFieldComplete = true;
                delimiters = new char[] { ';' };
                keyValueSeparators = new char[] { '=' };
                source = new StreamReader(path);
            }

            /// <summary>
            /// Reads from the given <see cref="TextReader"/>.
            /// </summary>
            public DelimitedReader(TextReader reader) {
                lineNumber = 1;
                linePosition = 1;
                kind = ElementKind.Start;
                nameBuilder = new StringBuilder();
                valueBuilder = new StringBuilder();
                commentBuilder = new StringBuilder();
                state = ReaderState.Ready;
                isFieldComplete = true;
                delimiters = new char[] { ';' };
                keyValueSeparators = new char[] { '=' };
                source = reader;
            }

            /// <summary>
            /// Reads the next value.
            /// </summary>
            public bool ReadValue() {
                state = ReaderState.Reading;
                return TryReadValue();
            }

            /// <summary>
            /// Reads values until the end of the current row or of the input.
            /// </summary>
            public bool ReadRecord() {
                bool value;
                do {
                    value = ReadValue();
                    // Stops after the element that ended a row, returning that call's result.
                    if (kind == ElementKind.RowEnd) {
                        break;
                    }
                } while (value);
                return value;
            }

            /// <summary>
            /// Reads values until a value is found; returns false at the end of a row.
            /// </summary>
            public bool ReadRow() {
                bool result;

                do {
                    result = ReadValue();
                    // Reaching a row end before any value means no value was found in this row.
                    if (kind == ElementKind.RowEnd) {
                        return false;
                    }
                    if (kind == ElementKind.Value) {
                        break;
                    }
                } while (result);

                return result;
            }

            /// <summary>
            /// Clears the buffers and closes the enclosed reader.
            /// </summary>
            public void Close() {
                // Buffers are cleared and the state set to Closed before the reader is closed, so
                // both happen even when there is no reader.
                FlushBuilders();
                state = ReaderState.Closed;
                if (source == null) {
                    return;
                }
                ((TextReader)source).Close();
            }

            /// <summary>
            /// Immediately disposes the enclosed <see cref="TextReader"/>.
            /// </summary>
            public void Dispose() => Dispose(true);

            public char[] GetDelimiters() => new char[0];

            public void SetDelimiters(char[] value) {
            }

            /// <summary>
            /// Gets a copy of the characters that separate a key from its value.
            /// </summary>
            public char[] GetKeyValueSeparators() {
                // Returns a copy, so changes to the result do not affect the reader.
                char[] value = new char[((Array)keyValueSeparators).Length];
                Array.Copy((Array)keyValueSeparators, 0, value, 0, ((Array)keyValueSeparators).Length);
                return value;
            }

            /// <summary>
            /// Sets the characters that separate a key from its value. At least one character is required.
            /// </summary>
            public void SetKeyValueSeparators(char[] value) {
                // An empty array is rejected because the first element is used in error messages;
                // a null array throws NullReferenceException here.
                if (value.Length < 1) {
                    throw new ArgumentException(StringTable.StringLookup.GetString(3066));
                }

                keyValueSeparators = value;
            }

            protected virtual void Dispose(bool disposing) {
                // Guards against closing the reader twice; Close does not set this flag.
                if (disposed) {
                    return;
                }

                ((TextReader)source).Close();
                disposed = true;

                if (disposing) {
                    GC.SuppressFinalize(this);
                }
            }

            /// <summary>
            /// Empties the field, row and line buffers.
            /// </summary>
            private void FlushBuilders() {
                ((StringBuilder)nameBuilder).Clear();
                ((StringBuilder)valueBuilder).Clear();
                ((StringBuilder)commentBuilder).Clear();
                kind = ElementKind.Start;
                hasComment = false;
            }

            /// <summary>
            /// Handles the first character of the next value.
            /// </summary>
            /// <returns>False when the end of the input has been reached; otherwise true.</returns>
            private bool TryReadValue() {
                bool result = true;
                // Peeks at the next character without consuming it, so the branches below can
                // choose how to consume it; the builders are cleared only after the peek.
                int next = PeekNext();
                FlushBuilders();

                // A character accepted by this test starts a whole-line entry: it is consumed and
                // the rest of the line up to the line break becomes one trimmed value in the line
                // buffer.
                if (IsCommentStart(next)) {
                    kind = ElementKind.Start;
                    ReadNext();
                    ReadComment();
                    return result;
                }

                switch (next) {
                    // -1 marks the end of the input; the state becomes Finished and false is
                    // returned so callers' loops stop.
                    case -1:
                        state = ReaderState.Finished;
                        result = false;
                        break;

                    case '\t':
                    case '\r':
                    case ' ':
                        // Blank characters are consumed and the next value is read recursively, so
                        // a long run of blanks nests one call per character. The recursive result
                        // is returned, so end of input reached after blanks returns false.
                        SkipBlank();
                        result = TryReadValue();
                        break;

                    case '\n':
                        // A line break is consumed on its own and produces no value; kind
                        // stays Start after the flush.
                        ReadNext();
                        break;

                    case '[':
                        ReadSection();
                        break;

                    default:
                        // Any other character begins a key, which is read up to the separator.
                        ReadKeyValue();
                        break;
                }

                return result;
            }

            /// <summary>
            /// Reads the rest of the line into the line buffer.
            /// </summary>
            private void ReadComment() {
                SkipBlank();
                // Set before reading so the line is treated as ended even though the terminating
                // character is consumed inside the loop.
                hasComment = true;

                int next;
                do {
                    // The terminating line break is appended too, and TrimBuilder trims it off; the
                    // end of the input is not appended.
                    next = ReadNext();
                    if (next != -1) {
                        ((StringBuilder)commentBuilder).Append((char)next);
                    }
                } while (!IsLineEnd(next));

                TrimBuilder((StringBuilder)commentBuilder);
            }

            /// <summary>
            /// Replaces the content of the given <see cref="StringBuilder"/> with its trimmed text.
            /// </summary>
            private void TrimBuilder(StringBuilder builder) {
                string text = builder.ToString();
                // Removing and re-appending keeps the same builder instance, so any reference to
                // it sees the trimmed text.
                builder.Remove(0, builder.Length);
                builder.Append(text.Trim());
            }

            /// <summary>
            /// Reads a key up to the separator; a line break before the separator is an error.
            /// </summary>
            private void ReadKeyValue() {
                // Marked as a value first, so ReadRow stops on this element even before the key
                // has been read.
                kind = ElementKind.Value;

                while (true) {
                    int next = PeekNext();

                    // The separator is consumed and ends the key; it is not appended to the field.
                    if (IsKeyValueSeparator(next)) {
                        ReadNext();
                        break;
                    }

                    // The message shows only the first separator character, even when several are
                    // configured.
                    if (IsLineEnd(next)) {
                        throw new UnexpectedCharacterException(this, string.Format(StringTable.StringLookup.GetString(3138), ((char[])keyValueSeparators)[0]));
                    }

                    ((StringBuilder)nameBuilder).Append((char)ReadNext());
                }

                SkipBlanks();
                ReadValueText();
                // Trims the key only after the characters that follow the separator have been
                // handled.
                TrimBuilder((StringBuilder)nameBuilder);
            }
        }
    }
}
