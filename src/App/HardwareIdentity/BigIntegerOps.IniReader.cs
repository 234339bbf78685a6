using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace App.HardwareIdentity {
    internal sealed partial class BigIntegerOps {
        /// <summary>
        /// The reader's progress: Ready before the first value, Reading while values are read,
        /// Finished at the end of the input and Closed after Close.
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

            private int linePosition;

            // What the last value was: Start (blank or comment line), Value (key) or RowEnd (section).
            private ElementKind kind;

            // Key or section name.
            private object nameBuilder;

            // Value of a key.
            private object valueBuilder;

            // Comment text.
            private object commentBuilder;

            // True once a comment has been read for the current value; the comment has then taken
            // the rest of the line, its line break included.
            private bool hasComment;

            // Characters that start a comment.
            private object delimiters;

            // Characters that separate a key from its value.
            private object keyValueSeparators;

            private object source;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ElementKind GetKind() => kind;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetName() => ((StringBuilder)nameBuilder).ToString();

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetValue() => ((StringBuilder)valueBuilder).ToString();

            /// <summary>
            /// Gets the comment read with the current value, or null when there was none.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetComment() => hasComment ? ((StringBuilder)commentBuilder).ToString() : null;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetLineNumber() => lineNumber;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetLinePosition() => linePosition;

            /// <summary>
            /// Returns the next character without consuming it, or -1 at the end of the input.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private int PeekNext() => PeekChar(source);

            /// <summary>
            /// Consumes and returns the next character, or -1 at the end of the input, keeping the
            /// line number and position up to date.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private int ReadNext() {
                int next = ReadChar(source);
                if (next == '\n') {
                    lineNumber++;
                    linePosition = 1;
                } else if (next != -1) {
                    linePosition++;
                }
                return next;
            }

            /// <summary>
            /// True for a character that starts a comment.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool IsCommentStart(int next) => next != -1 && ContainsChar(delimiters, (char)next);

            /// <summary>
            /// True for a character that separates a key from its value.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool IsKeyValueSeparator(int next) => next != -1 && ContainsChar(keyValueSeparators, (char)next);

            /// <summary>
            /// True for a line break or the end of the input.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool IsLineEnd(int next) => next == '\n' || next == -1;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static bool IsBlank(int next) => next == ' ' || next == '\t' || next == '\r';

            /// <summary>
            /// Consumes one blank character, if the next character is one.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void SkipBlank() {
                if (IsBlank(PeekNext())) {
                    ReadNext();
                }
            }

            /// <summary>
            /// Consumes every blank character up to the next other character.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void SkipBlanks() {
                while (IsBlank(PeekNext())) {
                    ReadNext();
                }
            }

            /// <summary>
            /// Reads a key's value up to a comment or the end of the line, then the rest of the line.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ReadValueText() {
                int next = PeekNext();
                while (!IsLineEnd(next) && !IsCommentStart(next)) {
                    ((StringBuilder)valueBuilder).Append((char)ReadNext());
                    next = PeekNext();
                }
                TrimBuilder((StringBuilder)valueBuilder);
                ReadLineEnd();
            }

            /// <summary>
            /// Reads a section line: the name between '[' and ']' (or the end of the line), then
            /// the rest of the line.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ReadSection() {
                kind = ElementKind.RowEnd;
                ReadNext();
                int next = PeekNext();
                while (next != ']' && !IsLineEnd(next)) {
                    ((StringBuilder)nameBuilder).Append((char)ReadNext());
                    next = PeekNext();
                }
                if (next == ']') {
                    ReadNext();
                }
                TrimBuilder((StringBuilder)nameBuilder);
                ReadLineEnd();
            }

            /// <summary>
            /// Reads a comment that follows a key or section into the line buffer, or else skips
            /// to the end of the line, consuming the line break.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ReadLineEnd() {
                while (true) {
                    int next = PeekNext();
                    if (IsCommentStart(next)) {
                        ReadNext();
                        ReadComment();
                        return;
                    }
                    if (next == -1) {
                        return;
                    }
                    ReadNext();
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
