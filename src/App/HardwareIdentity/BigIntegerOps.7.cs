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
                fieldIndex = 1;
                rowState = ElementKind.Start;
                fieldBuilder = new StringBuilder();
                rowBuilder = new StringBuilder();
                lineBuilder = new StringBuilder();
                state = ReaderState.Ready;
                isFieldComplete = true;
                delimiters = new char[] { ';' };
                i1aW7WAjle = new char[] { '=' };
                source = new StreamReader(path);
            }

            /// <summary>
            /// Reads from the given <see cref="TextReader"/>.
            /// </summary>
            public DelimitedReader(TextReader reader) {
                lineNumber = 1;
                fieldIndex = 1;
                rowState = ElementKind.Start;
                fieldBuilder = new StringBuilder();
                rowBuilder = new StringBuilder();
                lineBuilder = new StringBuilder();
                state = ReaderState.Ready;
                isFieldComplete = true;
                delimiters = new char[] { ';' };
                i1aW7WAjle = new char[] { '=' };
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
                    if (rowState == ElementKind.RowEnd) {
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
                    if (rowState == ElementKind.RowEnd) {
                        return false;
                    }
                    if (rowState == ElementKind.Value) {
                        break;
                    }
                } while (result);

                return result;
            }

            /// <summary>
            /// Clears the buffers and closes the enclosed reader.
            /// </summary>
            public void Close2() {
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
            public char[] GetBuffer() {
                // Returns a copy, so changes to the result do not affect the reader.
                char[] value = new char[((Array)i1aW7WAjle).Length];
                Array.Copy((Array)i1aW7WAjle, 0, value, 0, ((Array)i1aW7WAjle).Length);
                return value;
            }

            /// <summary>
            /// Sets the characters that separate a key from its value. At least one character is required.
            /// </summary>
            public void SetBuffer(char[] value) {
                // An empty array is rejected because the first element is used in error messages;
                // a null array throws NullReferenceException here.
                if (value.Length < 1) {
                    throw new ArgumentException(StringTable.StringLookup.GetString(3066));
                }

                i1aW7WAjle = value;
            }

            protected virtual void Dispose(bool disposing) {
                // Guards against closing the reader twice; Close2 does not set this flag.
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
                ((StringBuilder)fieldBuilder).Clear();
                ((StringBuilder)rowBuilder).Clear();
                ((StringBuilder)lineBuilder).Clear();
                rowState = ElementKind.Start;
                rowEnded = false;
            }

            /// <summary>
            /// Handles the first character of the next value.
            /// </summary>
            /// <returns>False when the end of the input has been reached; otherwise true.</returns>
            private bool TryReadValue() {
                bool result = true;
                // Peeks at the next character without consuming it, so the branches below can
                // choose how to consume it; the builders are cleared only after the peek.
                int next = RTg9hfCRPF();
                FlushBuilders();

                // A character accepted by this test starts a whole-line entry: it is consumed and
                // the rest of the line up to the line break becomes one trimmed value in the line
                // buffer.
                if (vIY9SfPdec(next)) {
                    rowState = ElementKind.Start;
                    aDg9rIEFic();
                    ReadLineBody();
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
                        Juf9cTxaql();
                        result = TryReadValue();
                        break;

                    case '\n':
                        // A line break is consumed on its own and produces no value; rowState
                        // stays Start after the flush.
                        aDg9rIEFic();
                        break;

                    case '[':
                        V359o1ggVl();
                        break;

                    default:
                        // Any other character begins a key, which is read up to the separator.
                        ReadQuotedField();
                        break;
                }

                return result;
            }

            /// <summary>
            /// Reads the rest of the line into the line buffer.
            /// </summary>
            private void ReadLineBody() {
                Juf9cTxaql();
                // Set before reading so the line is treated as ended even though the terminating
                // character is consumed inside the loop.
                rowEnded = true;

                int next;
                do {
                    // The terminating line break is appended too, and EmitField trims it off; the
                    // end of the input is not appended.
                    next = aDg9rIEFic();
                    if (next != -1) {
                        ((StringBuilder)lineBuilder).Append((char)next);
                    }
                } while (!IvW9X2oxRR(next));

                EmitField((StringBuilder)lineBuilder);
            }

            /// <summary>
            /// Replaces the content of the given <see cref="StringBuilder"/> with its trimmed text.
            /// </summary>
            private void EmitField(StringBuilder builder) {
                string text = builder.ToString();
                // Removing and re-appending keeps the same builder instance, so any reference to
                // it sees the trimmed text.
                builder.Remove(0, builder.Length);
                builder.Append(text.Trim());
            }

            /// <summary>
            /// Reads a key up to the separator; a line break before the separator is an error.
            /// </summary>
            private void ReadQuotedField() {
                // Marked as a value first, so ReadRow stops on this element even before the key
                // has been read.
                rowState = ElementKind.Value;

                while (true) {
                    int next = RTg9hfCRPF();

                    // The separator is consumed and ends the key; it is not appended to the field.
                    if (Cn09p7KVYU(next)) {
                        aDg9rIEFic();
                        break;
                    }

                    // The message shows only the first separator character, even when several are
                    // configured.
                    if (IvW9X2oxRR(next)) {
                        throw new UnexpectedCharacterException(this, string.Format(StringTable.StringLookup.GetString(3138), ((char[])i1aW7WAjle)[0]));
                    }

                    ((StringBuilder)fieldBuilder).Append((char)aDg9rIEFic());
                }

                cFe9gKIMSI();
                aZC9ABgtEj();
                // Trims the key only after the characters that follow the separator have been
                // handled.
                EmitField((StringBuilder)fieldBuilder);
            }
        }
    }
}
