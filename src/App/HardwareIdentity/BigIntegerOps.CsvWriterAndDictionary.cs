/*
 * Writes text lines, records and comments through a wrapped TextWriter, and keeps an
 * insertion-ordered dictionary as a hash table paired with a list of entries. The writer's state
 * field sets which calls are allowed. The first EndRecord or WriteComment moves it from Initial to
 * Started. ThrowIfNoHeader rejects both of those states. Dispose closes the writer and then its
 * stream, if there is one, and sets Closed, after which every checked call throws. Each line
 * passes through WriteLine and then WriteRaw, which add the line ending and the indent prefix, and
 * the dictionary updates both of its stores on each change.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace App.HardwareIdentity
{
	sealed partial class BigIntegerOps
	{
		
		internal partial class CsvWriter : IDisposable
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void EndRecord()
			{
				ThrowIfDisposed();
				if (state == BigIntegerOps.WriterState.Initial)
				{
					state = BigIntegerOps.WriterState.Started;
				}
				WriteLine("");
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void WriteComment(string text)
			{
				ThrowIfDisposed();
				if (state == BigIntegerOps.WriterState.Initial)
				{
					state = BigIntegerOps.WriterState.Started;
				}
				// A null text gives an empty line, not a bare comment prefix. Otherwise the line
				// is the comment character, a lookup string and the text, joined in that order.
				if (text != null)
				{
					WriteLine((string)ConcatThreeObjects(commentChar, StringTable.StringLookup.GetString(576), text));
					return;
				}
				WriteLine("");
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void Dispose()
			{
				Dispose(disposing: true);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			protected virtual void Dispose(bool disposing)
			{
				if (disposed)
				{
					return;
				}
				// The writer is closed before the stream under it, so text it still holds is
				// flushed into an open stream. A writer that is not a StreamWriter has no stream.
				CloseWriter(innerWriter);
				if (baseStream != null)
				{
					CloseStream(baseStream);
				}
				// The disposed flag guards against repeat calls to this method, while the Closed
				// state is what ThrowIfDisposed checks on every other call.
				disposed = true;
				state = BigIntegerOps.WriterState.Closed;
				if (disposing)
				{
					GC.SuppressFinalize(this);
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private string EscapeField(string text)
			{
				string result;
				// With quoteValues set, the text is wrapped in double quotes first and the removal
				// in StripText then runs over the quoted string. Without it, only the removal
				// runs.
				if (!quoteValues)
				{
					result = StripText(text);
				}
				else
				{
					result = StripText((string)ConcatThreeObjects('"', text, '"'));
				}
				return result;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void ThrowIfNoHeader()
			{
				ThrowIfDisposed();
				// Initial and Started throw, since no section header has been written yet, and
				// Closed throws the same message ThrowIfDisposed uses. Writing and Finished pass.
				switch (state)
				{
					case BigIntegerOps.WriterState.Initial:
					case BigIntegerOps.WriterState.Started:
						throw new InvalidOperationException(StringTable.StringLookup.GetString(3470));

					case BigIntegerOps.WriterState.Closed:
						throw new InvalidOperationException(StringTable.StringLookup.GetString(3532));

					case BigIntegerOps.WriterState.Finished:
						return;
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void ThrowIfDisposed()
			{
				// This checks the writer state, not the disposed flag; both Dispose and Close
				// set the state to Closed.
				if (state == BigIntegerOps.WriterState.Closed)
				{
					throw new InvalidOperationException(StringTable.StringLookup.GetString(3532));
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private string FormatComment(string text)
			{
				// A null text gives an empty string, so a caller gets no comment prefix at all for
				// it.
				if (text == null)
				{
					return "";
				}
				// The result is lookup string, comment character, lookup string, text, joined in that
				// order.
				object[] obj = new object[4];
				obj[0] = StringTable.StringLookup.GetString(576);
				obj[1] = commentChar;
				obj[2] = StringTable.StringLookup.GetString(576);
				obj[3] = text;
				return (string)ConcatObjectArray(obj);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void WriteRaw(string text)
			{
				// The indent text is put before every write. It is not cleared here, so the same
				// prefix repeats on each line.
				WriteToWriter(innerWriter, ConcatTwoStrings(indentText.ToString(), text));
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void WriteLine(string text)
			{
				// Every line ends with lineEnding, not Environment.NewLine.
				WriteRaw((string)ConcatTwoStrings(text, lineEnding));
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private string StripText(string text)
			{
				// Every occurrence of the lookup string is removed by replacing it with an empty
				// string. The text must not be null, since Replace is called on it directly.
				return (string)ReplaceText(text, StringTable.StringLookup.GetString(3576), "");
			}

			/// <summary>
			/// Each static helper below casts its object arguments to one concrete type and makes a
			/// single framework call. An argument of the wrong type throws InvalidCastException at
			/// the cast.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int GetBuilderLength(object builder)
			{
				return ((StringBuilder)builder).Length;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object RemoveBuilderRange(object builder, int startIndex, int length)
			{
				return ((StringBuilder)builder).Remove(startIndex, length);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object AppendBuilderChar(object builder, char value)
			{
				return ((StringBuilder)builder).Append(value);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetBaseStream(object writer)
			{
				// Only a StreamWriter has a base stream, so any other writer type fails this cast.
				return ((StreamWriter)writer).BaseStream;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void CloseWriter(object writer)
			{
				((TextWriter)writer).Close();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void FlushWriter(object writer)
			{
				((TextWriter)writer).Flush();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConcatThreeStrings(object first, object second, object third)
			{
				return string.Concat((string)first, (string)second, (string)third);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConcatFourStrings(object first, object second, object third, object fourth)
			{
				return string.Concat((string)first, (string)second, (string)third, (string)fourth);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConcatObjectArray(object values)
			{
				// Concat over an object array turns each element into text, and null elements add
				// nothing.
				return string.Concat((object[])values);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConcatThreeObjects(object first, object second, object third)
			{
				// This helper takes objects, so a char such as the quote in EscapeField can be
				// joined to strings without converting it first.
				return string.Concat(first, second, third);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void InvokeDispose(object writer, bool disposing)
			{
				((BigIntegerOps.CsvWriter)writer).Dispose(disposing);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void CloseStream(object stream)
			{
				((Stream)stream).Close();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void SuppressFinalizer(object target)
			{
				GC.SuppressFinalize(target);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConcatTwoStrings(object first, object second)
			{
				return string.Concat((string)first, (string)second);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void WriteToWriter(object writer, object text)
			{
				((TextWriter)writer).Write((string)text);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ReplaceText(object text, object oldValue, object newValue)
			{
				return ((string)text).Replace((string)oldValue, (string)newValue);
			}
		}

		
		internal sealed partial class ListBackedDictionary : IDictionary, System.Collections.ICollection, System.Collections.IEnumerable
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			[System.Runtime.CompilerServices.SpecialName]
			public object GetValueAt(int index)
			{
				// Reads by position from the list, so the index follows the order set by Add and
				// Insert. No range check is done here, unlike in SetValueAt.
				return ((DictionaryEntry)GetListItemAt(entries, index)).Value;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			[System.Runtime.CompilerServices.SpecialName]
			public void SetValueAt(int index, object value)
			{
				// Both bounds are checked before either store changes.
				if (index < 0 || index >= Count)
				{
					throw new ArgumentOutOfRangeException(StringTable.StringLookup.GetString(3582));
				}
				// The key is kept from the existing entry, so only the value changes. A new
				// DictionaryEntry is stored because the struct is held as a copy, and the hash
				// table is then updated to match.
				object key = ((DictionaryEntry)GetListItemAt(entries, index)).Key;
				SetListItemAt(entries, index, new DictionaryEntry(key, value));
				SetHashItem(hashTable, key, value);
			}

			public object this[object key]
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get
				{
					// Reads only the hash table, so a lookup by key does not scan the list.
					return GetHashItem(hashTable, key);
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				set
				{
					// A new key goes through Add and is appended at the end of the list. An
					// existing key keeps its position, and IndexOfKey finds that position for the
					// list update.
					if (!HashContainsKey(hashTable, key))
					{
						Add(key, value);
						return;
					}
					SetHashItem(hashTable, key, value);
					SetListItemAt(entries, IndexOfKey(key), new DictionaryEntry(key, value));
				}
			}

			public System.Collections.ICollection Keys
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get
				{
					// A fresh ArrayList is built in list order on each call, so later changes to
					// the dictionary do not show in the returned collection.
					ArrayList arrayList = new ArrayList();
					for (int i = 0; i < GetListCount(entries); i++)
					{
						ListAdd(arrayList, ((DictionaryEntry)GetListItemAt(entries, i)).Key);
					}
					return arrayList;
				}
			}

			public System.Collections.ICollection Values
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get
				{
					// Built the same way as Keys, so values come in the same order as the keys.
					ArrayList arrayList = new ArrayList();
					for (int i = 0; i < GetListCount(entries); i++)
					{
						ListAdd(arrayList, ((DictionaryEntry)GetListItemAt(entries, i)).Value);
					}
					return arrayList;
				}
			}

			public object SyncRoot
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get
				{
					// The dictionary itself serves as the lock object.
					return this;
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void Add(object key, object value)
			{
				// The hash table is written first, so if it rejects a key, the throw comes before
				// the list changes.
				HashAdd(hashTable, key, value);
				ListAdd(entries, new DictionaryEntry(key, value));
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void Clear()
			{
				HashClear(hashTable);
				ListClear(entries);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public bool Contains(object key)
			{
				return HashContainsKey(hashTable, key);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void CopyTo(Array array, int index)
			{
				// Copies from the hash table, not the list, so the copied order is whatever the
				// hash table gives and need not match the list order. CopyEntriesTo does the same.
				HashCopyTo(hashTable, array, index);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void CopyEntriesTo(DictionaryEntry[] array, int index)
			{
				HashCopyTo(hashTable, array, index);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void Insert(int index, object key, object value)
			{
				// An index equal to Count is allowed and appends at the end. Larger or negative
				// values are rejected before either store changes.
				if (index > Count || index < 0)
				{
					// For example, with three entries, index 3 appends and index 4 throws.
					throw new ArgumentOutOfRangeException(StringTable.StringLookup.GetString(3582));
				}
				HashAdd(hashTable, key, value);
				ListInsert(entries, index, new DictionaryEntry(key, value));
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void Remove(object key)
			{
				// Both stores drop the key. The list position is found by IndexOfKey rather than
				// being kept in the hash table.
				HashRemove(hashTable, key);
				ListRemoveAt(entries, IndexOfKey(key));
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void RemoveAt(int index)
			{
				// The key is read from the list at this index before removal, so the same entry
				// leaves the hash table.
				if (index >= Count)
				{
					throw new ArgumentOutOfRangeException(StringTable.StringLookup.GetString(3582));
				}
				HashRemove(hashTable, ((DictionaryEntry)GetListItemAt(entries, index)).Key);
				ListRemoveAt(entries, index);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public IEnumerator GetEntryEnumerator()
			{
				// Enumerates the list, so entries come in list order. All three enumerators need
				// entries to be an ArrayList, or the cast throws.
				return new DictionaryEntryEnumerator((ArrayList)entries);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			IDictionaryEnumerator IDictionary.GetEnumerator()
			{
				return new DictionaryEntryEnumerator((ArrayList)entries);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return new DictionaryEntryEnumerator((ArrayList)entries);
			}

			public int Count
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get
				{
					// Count comes from the list, which Add, Insert and the removals keep equal in
					// size to the hash table.
					return GetListCount(entries);
				}
			}

			public bool IsFixedSize
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get
				{
					return false;
				}
			}

			public bool IsReadOnly
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get
				{
					return false;
				}
			}

			public bool IsSynchronized
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get
				{
					// No member shown here takes a lock.
					return false;
				}
			}

			
			/// <summary>
			/// Maps each key to its value and serves the indexer, Contains and CopyTo.
			/// </summary>
			private object hashTable;
			
			/// <summary>
			/// Holds DictionaryEntry items in list order and serves positional access, Count, Keys,
			/// Values and enumeration.
			/// </summary>
			private object entries;
		}
	}
}
