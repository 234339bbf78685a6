using System;
using System.Collections;
using System.IO;
using System.Text;
using App.HardwareIdentity;
using Xunit;

namespace Robotics.Tests
{
    public class IniModelTests
    {
        /// <summary>
        /// A section, a comment line, a key with spaces around '=', and a key without them.
        /// </summary>
        private const string Text = "[Motor]\n; comment\nspeed = 1200\nmode=auto\n";

        [Fact]
        public void ListBackedDictionaryKeepsInsertionOrder()
        {
            var table = new BigIntegerOps.ListBackedDictionary();
            table.Add("b", 1);
            table.Add("a", 2);
            table["c"] = 3;
            // Assigning through the indexer to an existing key replaces its value in place and
            // keeps its position.
            table["b"] = 10;
            table.Insert(0, "z", 0);
            // After the insert the order is z, b, a, c, so index 2 is "a".
            table.SetValueAt(2, 20);
            Assert.Equal(new object[] { "z", "b", "a", "c" }, new ArrayList(table.Keys).ToArray());
            Assert.Equal(new object[] { 0, 10, 20, 3 }, new ArrayList(table.Values).ToArray());
            Assert.Equal(20, table["a"]);
            Assert.Equal(10, table.GetValueAt(1));

            table.Remove("b");
            // With "b" gone, index 0 is still "z".
            table.RemoveAt(0);
            var keys = new ArrayList();
            foreach (DictionaryEntry entry in table)
            {
                keys.Add(entry.Key);
            }
            Assert.Equal(new object[] { "a", "c" }, keys.ToArray());
            Assert.Equal(2, table.Count);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void ListBackedDictionaryRejectsIndexOutOfRange(int operation)
        {
            var table = new BigIntegerOps.ListBackedDictionary();
            table.Add("a", 1);
            // Index 1 is past the single entry, and inserting at 2 is past Count 1. A refused call
            // leaves the one entry in place.
            Action call = operation == 0 ? () => table.SetValueAt(1, 2)
                : operation == 1 ? () => table.Insert(2, "b", 2)
                : (Action)(() => table.RemoveAt(1));
            Assert.Throws<ArgumentOutOfRangeException>(call);
            Assert.Single(table);
        }

        [Fact]
        public void ElementGroupSetsNumbersAndRemovesElements()
        {
            var group = new BigIntegerOps.ElementGroup("Motor");
            group.SetElement("speed", "1200");
            group.AddComment("note");
            group.AddBlankLine();
            group.SetElement("mode", "auto");
            // Setting an existing name updates it where it stands, so "speed" stays first.
            group.SetElement("speed", "900");
            group.RemoveElement("mode");
            // Removing an absent name does nothing and does not throw.
            group.RemoveElement("missing");

            Assert.Equal("900", group.GetValue("speed"));
            Assert.Null(group.GetValue("mode"));
            // Comments and blank lines are stored as elements with the names shown, but GetKeys
            // leaves them out.
            Assert.Equal(new[] { "speed", "#33180", "#33181" }, new[] { group.GetElementAt(0).Name, group.GetElementAt(1).Name, group.GetElementAt(2).Name });
            Assert.Equal("note", group.GetElementAt(1).GetComment());
            Assert.Null(group.GetElementAt(2).GetComment());
            Assert.Equal(new[] { "speed" }, group.GetKeys());
        }

        [Fact]
        public void ElementGroupCollectionAddsFindsAndRemovesGroups()
        {
            var groups = new BigIntegerOps.ElementGroupCollection();
            var motor = new BigIntegerOps.ElementGroup("Motor");
            var drive = new BigIntegerOps.ElementGroup("Drive");
            groups.AddGroup(motor);
            groups.AddGroup(drive);

            // A second group with an existing name is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => groups.AddGroup(new BigIntegerOps.ElementGroup("Motor")));
            Assert.Same(drive, groups["Drive"]);
            Assert.Same(motor, groups[0]);
            groups.RemoveGroup("Motor");
            Assert.Same(drive, groups[0]);
            // An unknown group name gives null rather than throwing.
            Assert.Null(groups["Motor"]);
            Assert.Single(groups);
        }

        [Fact]
        public void DelimitedReaderWalksSectionsKeysAndComments()
        {
            var reader = new BigIntegerOps.DelimitedReader(new StringReader(Text));
            // The section line comes back as kind RowEnd and the comment line as kind Start.
            Assert.True(reader.ReadValue());
            Assert.Equal(BigIntegerOps.ElementKind.RowEnd, reader.GetKind());
            Assert.Equal("Motor", reader.GetName());
            Assert.True(reader.ReadValue());
            Assert.Equal(BigIntegerOps.ElementKind.Start, reader.GetKind());
            Assert.Equal("comment", reader.GetComment());
            Assert.True(reader.ReadValue());
            // Spaces around '=' are trimmed from the name and the value.
            Assert.Equal("speed", reader.GetName());
            Assert.Equal("1200", reader.GetValue());

            reader = new BigIntegerOps.DelimitedReader(new StringReader(Text));
            // The section ends the first row; the next row stops at the first key.
            Assert.False(reader.ReadRow());
            Assert.True(reader.ReadRow());
            Assert.Equal("speed", reader.GetName());
            // No further section: the record runs to the end of the input.
            Assert.False(reader.ReadRecord());
            Assert.Equal(BigIntegerOps.ReaderState.Finished, reader.GetState());

            reader = new BigIntegerOps.DelimitedReader(new StringReader(Text));
            // Read from the start, the record stops at the section.
            Assert.True(reader.ReadRecord());
            Assert.Equal("Motor", reader.GetName());

            // A comment at the end of the input, with no line break after it.
            reader = new BigIntegerOps.DelimitedReader(new StringReader("[S]\nk=v ; note"));
            reader.ReadValue();
            reader.ReadValue();
            Assert.Equal("note", reader.GetComment());
            reader = new BigIntegerOps.DelimitedReader(new StringReader("[S]\nk=v\n; last"));
            reader.ReadValue();
            reader.ReadValue();
            reader.ReadValue();
            Assert.Equal("last", reader.GetComment());
        }

        [Fact]
        public void DelimitedReaderRejectsKeyWithoutSeparatorAndEmptySeparators()
        {
            var reader = new BigIntegerOps.DelimitedReader(new StringReader("[Motor]\nspeed 1200\n"));
            reader.ReadValue();
            var error = Assert.Throws<BigIntegerOps.UnexpectedCharacterException>(() => reader.ReadValue());
            // LineNumber is 1-based: the faulty key is on the second line.
            Assert.Equal("#3138", error.Message);
            Assert.Equal(2, error.LineNumber);

            // An empty separator set is refused, and the previous separators stay in force.
            Assert.Throws<ArgumentException>(() => reader.SetKeyValueSeparators(new char[0]));
            Assert.Equal(new[] { '=' }, reader.GetKeyValueSeparators());
        }

        [Fact]
        public void DelimitedReaderCloseAndDisposeCloseTheSource()
        {
            var source = new StringReader(Text);
            var reader = new BigIntegerOps.DelimitedReader(source);
            reader.ReadValue();
            reader.Close();
            Assert.Equal(BigIntegerOps.ReaderState.Closed, reader.GetState());
            // Close also closes the TextReader underneath.
            Assert.Throws<ObjectDisposedException>(() => source.Peek());

            source = new StringReader(Text);
            reader = new BigIntegerOps.DelimitedReader(source);
            reader.Dispose();
            // A second Dispose does not throw.
            reader.Dispose();
            Assert.Throws<ObjectDisposedException>(() => source.Peek());
        }

        [Fact]
        public void CsvWriterWritesSectionsKeysAndComments()
        {
            var text = new StringWriter();
            var writer = new BigIntegerOps.CsvWriter(text);
            writer.WriteComment("top");
            writer.WriteHeader("Motor");
            writer.WriteNamedValue("speed", "1200");
            writer.WriteNamedValueWithComment("mode", "auto", "note");
            writer.EndRecord();
            writer.Indent = 2;
            // A null comment writes only the indent and a line end, with no ';'.
            writer.WriteComment(null);

            Assert.Equal(";#576top#3450#3458Motor#3464#3450speed#576=#5761200#3450"
                + "mode#576=#576auto#576;#576note#3450#3450  #3450", writer.ToString());
            // EndRecord leaves the writer in Writing, not Closed.
            Assert.Equal(BigIntegerOps.WriterState.Writing, writer.State);
        }

        [Fact]
        public void CsvWriterRejectsNegativeIndentEarlyKeysAndWritesAfterClose()
        {
            var writer = new BigIntegerOps.CsvWriter(new StringWriter());
            Assert.Throws<ArgumentException>(() => writer.Indent = -1);
            writer.WriteComment("top");
            // A key before any header is refused.
            Assert.Throws<InvalidOperationException>(() => writer.WriteNamedValue("speed", "1200"));

            writer.Close();
            Assert.Equal(BigIntegerOps.WriterState.Closed, writer.State);
            // Once closed, every write is refused.
            Assert.Throws<InvalidOperationException>(() => writer.WriteHeader("Motor"));

            // A writer that is not a StreamWriter has no stream under it; only the writer closes.
            var text = new StringWriter();
            new BigIntegerOps.CsvWriter(text).Dispose();
            Assert.Throws<ObjectDisposedException>(() => text.Write('x'));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ChunkReaderLoadsChangesAndSavesADocument(bool fromFile)
        {
            string input = "[Motor]\n; comment\nspeed = 1200\n\nmode=auto ; note\n[Drive]\nratio=3\n";
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            BigIntegerOps.ChunkReader document;
            if (fromFile)
            {
                string path = Path.GetTempFileName();
                File.WriteAllBytes(path, bytes);
                document = new BigIntegerOps.ChunkReader(path);
                // The file is deleted right after construction, so the constructor must read all
                // of it.
                File.Delete(path);
            }
            else
            {
                document = new BigIntegerOps.ChunkReader(new MemoryStream(bytes));
            }

            BigIntegerOps.ElementGroup motor = document.Groups["Motor"];
            Assert.Equal(2, document.Groups.Count);
            Assert.Equal("1200", motor.GetValue("speed"));
            Assert.Equal("auto", motor.GetValue("mode"));
            Assert.Equal("3", document.Groups[1].GetValue("ratio"));

            motor.SetElement("speed", "900");
            document.Groups.RemoveGroup("Drive");
            var output = new MemoryStream();
            // Save flushes; the writer is not flushed or closed here.
            document.Save(new StreamWriter(output));
            // The saved output keeps the comment, the blank line, the inline comment and the
            // changed speed. The removed Drive group is absent.
            Assert.Equal("#3458Motor#3464#3450;#576comment#3450speed#576=#576900#3450#3450"
                + "mode#576=#576auto#576;#576note#3450", Encoding.UTF8.GetString(output.ToArray()));
        }
    }
}
