using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace App.HardwareIdentity {
    internal sealed partial class BigIntegerOps {
        /// <summary>
        /// The reader's progress: Ready before the first value, Reading while values are read,
        /// Finished at the end of the input and Closed after Close2.
        /// </summary>
        internal enum ReaderState {
            Ready = 0,
            Reading = 1,
            Finished = 2,
            Closed = 3
        }

        /// <summary>
        /// Thrown by <see cref="DelimitedReader"/> when a line does not have the expected form; it
        /// records the reader's line and position at the moment of the error.
        /// </summary>
        internal class UnexpectedCharacterException : Exception {
            private int lineNumber;

            private int linePosition;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public UnexpectedCharacterException(DelimitedReader reader, string message) : base(message) {
                lineNumber = reader.GetLineNumber();
                linePosition = reader.GetLinePosition();
            }

            public int LineNumber {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return lineNumber;
                }
            }

            public int LinePosition {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return linePosition;
                }
            }
        }

        internal partial class DelimitedReader : IDisposable {
            private bool isBuffering;

            private ReaderState state;

            private bool atEnd;

            private bool isFieldComplete;

            private bool disposed;

            // Line (from 1) and position in the line (from 1) of the next character.
            private int lineNumber;

            private int fieldIndex;

            // What the last value was: Start (blank or comment line), Value (key) or RowEnd (section).
            private ElementKind rowState;

            // Key or section name.
            private object fieldBuilder;

            // Value of a key.
            private object rowBuilder;

            // Comment text.
            private object lineBuilder;

            // True once a comment has been read for the current value; the comment has then taken
            // the rest of the line, its line break included.
            private bool rowEnded;

            // Characters that start a comment.
            private object delimiters;

            // Characters that separate a key from its value.
            private object i1aW7WAjle;

            private object source;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ElementKind GetKind() => rowState;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetName() => ((StringBuilder)fieldBuilder).ToString();

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetValue() => ((StringBuilder)rowBuilder).ToString();

            /// <summary>
            /// Gets the comment read with the current value, or null when there was none.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetComment() => rowEnded ? ((StringBuilder)lineBuilder).ToString() : null;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetLineNumber() => lineNumber;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetLinePosition() => fieldIndex;

            /// <summary>
            /// Returns the next character without consuming it, or -1 at the end of the input.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private int RTg9hfCRPF() => PeekChar(source);

            /// <summary>
            /// Consumes and returns the next character, or -1 at the end of the input, keeping the
            /// line number and position up to date.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private int aDg9rIEFic() {
                int next = ReadChar(source);
                if (next == '\n') {
                    lineNumber++;
                    fieldIndex = 1;
                } else if (next != -1) {
                    fieldIndex++;
                }
                return next;
            }

            /// <summary>
            /// True for a character that starts a comment.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool vIY9SfPdec(int next) => next != -1 && ContainsChar(delimiters, (char)next);

            /// <summary>
            /// True for a character that separates a key from its value.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool Cn09p7KVYU(int next) => next != -1 && ContainsChar(i1aW7WAjle, (char)next);

            /// <summary>
            /// True for a line break or the end of the input.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool IvW9X2oxRR(int next) => next == '\n' || next == -1;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static bool IsBlank(int next) => next == ' ' || next == '\t' || next == '\r';

            /// <summary>
            /// Consumes one blank character, if the next character is one.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void Juf9cTxaql() {
                if (IsBlank(RTg9hfCRPF())) {
                    aDg9rIEFic();
                }
            }

            /// <summary>
            /// Consumes every blank character up to the next other character.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void cFe9gKIMSI() {
                while (IsBlank(RTg9hfCRPF())) {
                    aDg9rIEFic();
                }
            }

            /// <summary>
            /// Reads a key's value up to a comment or the end of the line, then the rest of the line.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void aZC9ABgtEj() {
                int next = RTg9hfCRPF();
                while (!IvW9X2oxRR(next) && !vIY9SfPdec(next)) {
                    ((StringBuilder)rowBuilder).Append((char)aDg9rIEFic());
                    next = RTg9hfCRPF();
                }
                EmitField((StringBuilder)rowBuilder);
                ReadLineEnd();
            }

            /// <summary>
            /// Reads a section line: the name between '[' and ']' (or the end of the line), then
            /// the rest of the line.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void V359o1ggVl() {
                rowState = ElementKind.RowEnd;
                aDg9rIEFic();
                int next = RTg9hfCRPF();
                while (next != ']' && !IvW9X2oxRR(next)) {
                    ((StringBuilder)fieldBuilder).Append((char)aDg9rIEFic());
                    next = RTg9hfCRPF();
                }
                if (next == ']') {
                    aDg9rIEFic();
                }
                EmitField((StringBuilder)fieldBuilder);
                ReadLineEnd();
            }

            /// <summary>
            /// Reads a comment that follows a key or section into the line buffer, or else skips
            /// to the end of the line, consuming the line break.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ReadLineEnd() {
                while (true) {
                    int next = RTg9hfCRPF();
                    if (vIY9SfPdec(next)) {
                        aDg9rIEFic();
                        ReadLineBody();
                        return;
                    }
                    if (next == -1) {
                        return;
                    }
                    aDg9rIEFic();
                    if (next == '\n') {
                        return;
                    }
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int PeekChar(object reader) => ((TextReader)reader).Peek();

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int ReadChar(object reader) => ((TextReader)reader).Read();

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ContainsChar(object characters, char value) => Array.IndexOf((char[])characters, value) >= 0;
        }
    }
}
