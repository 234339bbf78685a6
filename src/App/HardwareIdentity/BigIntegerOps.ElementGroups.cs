/*
 * Keeps named groups of named elements in indexable tables and writes them out as text lines.
 * ElementGroup stores its elements in a ListBackedDictionary keyed by name. SetElement either
 * updates an entry in place or adds a new one. AddComment stores comments and blank lines in the
 * same table under generated keys. ElementGroupCollection holds groups keyed by name and rejects a
 * second group with a name already present. CsvWriter wraps a TextWriter, tracks an indent string
 * and a state, and builds header, attribute and key/value lines. Most members reach the table,
 * list, builder or element through small static helpers that take object and cast it to the
 * concrete type.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace App.HardwareIdentity
{
	internal sealed partial class BigIntegerOps
	{
		internal sealed partial class ElementGroup
		{
			/// <summary>
			/// Adds a key/value element under name. If the name already exists, the existing
			/// element's value is changed instead. ContainsElement decides which branch runs, so
			/// TableAdd is only reached for a name that is not yet in the table.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetElement(string name, string value)
			{
				Element element;
				if (ContainsElement(name))
				{
					// The name is already present, so the existing entry is updated in place
					// rather than replaced. It keeps its position in the list-backed table, and
					// its comment is reset to the group's current comment.
					element = (Element)GetTableItem(elementTable, name);
					SetElementValue(element, value);
					SetElementComment(element, currentComment);
					return;
				}
				// A new element is created with a null comment, so currentComment is applied only
				// when an existing entry is updated, never when one is added.
				element = new Element(name, value, ElementKind.KeyValue, null);
				TableAdd(elementTable, name, element);
			}

			/// <summary>
			/// A comment needs a key of its own in the same table as the real elements. The key is
			/// the looked-up prefix concatenated with nextNumber, so with nextNumber at 5 the key
			/// is that prefix followed by "5".
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void AddComment(string text)
			{
				string name = (string)ConcatObjects(StringTable.StringLookup.GetString(3318), nextNumber);
				Element element = new Element(name, null, ElementKind.Comment, text);
				TableAdd(elementTable, name, element);
				// The counter advances only after TableAdd returns, so each later comment gets the
				// next number.
				nextNumber++;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void AddBlankLine()
			{
				// A blank line is stored as a comment element whose text is null, so it uses up a
				// counter number like any other comment.
				AddComment(null);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void RemoveElement(string name)
			{
				// Removing a name that is not present does nothing, because the ContainsElement
				// check skips the call to TableRemove.
				if (ContainsElement(name))
				{
					TableRemove(elementTable, name);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InitializeRuntime()
			{
				Bootstrap.Initializer.Prepare();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsEnabled()
			{
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsDisabled()
			{
				return false;
			}

			/// <summary>
			/// Each of these static helpers casts its object argument to ListBackedDictionary,
			/// Element or ArrayList. Passing any other non-null type throws InvalidCastException at
			/// the cast.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetTableCount(object table)
			{
				return ((ListBackedDictionary)table).Count;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetTableItem(object table, object key)
			{
				return ((ListBackedDictionary)table)[key];
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetElementValue(object element)
			{
				return ((Element)element).GetValue();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetTableItemAt(object table, int index)
			{
				return ((ListBackedDictionary)table).GetAt(index);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static ElementKind GetElementKind(object element)
			{
				return ((Element)element).GetKind();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetElementName(object element)
			{
				return ((Element)element).Name;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int ListAdd(object list, object item)
			{
				return ((ArrayList)list).Add(item);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int ListCount(object list)
			{
				return ((ArrayList)list).Count;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void ListCopyTo(object list, object array, int index)
			{
				((ArrayList)list).CopyTo((Array)array, index);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetElementValue(object element, object value)
			{
				((Element)element).SetValue((string)value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetElementComment(object element, object comment)
			{
				((Element)element).SetComment((string)comment);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void TableAdd(object table, object key, object value)
			{
				((ListBackedDictionary)table).Add(key, value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ConcatObjects(object first, object second)
			{
				// string.Concat treats a null argument as empty, and it turns the int counter from
				// AddComment into its decimal text.
				return string.Concat(first, second);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void TableRemove(object table, object key)
			{
				((ListBackedDictionary)table).Remove(key);
			}
		}

		/// <summary>
		/// Holds ElementGroup objects in a ListBackedDictionary keyed by each group's Name, so a
		/// group can be fetched either by position or by name. The ICollection members forward to
		/// that table.
		/// </summary>
		internal class ElementGroupCollection : ICollection, IEnumerable
		{
			/// <summary>
			/// Created in the constructor and held as object. Every helper casts it back to
			/// ListBackedDictionary or ICollection.
			/// </summary>
			private object groups;

			public ElementGroup this[int index]
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return (ElementGroup)GetGroupAt(groups, index);
				}
			}

			public ElementGroup this[string name]
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return (ElementGroup)GetGroupByName(groups, name);
				}
			}

			public int Count
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return GetGroupCount(groups);
				}
			}

			public object SyncRoot
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return GetSyncRoot(groups);
				}
			}

			public bool IsSynchronized
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return GetIsSynchronized(groups);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void AddGroup(ElementGroup item)
			{
				// The duplicate check runs before anything is added, so a rejected group leaves
				// the table unchanged.
				if (ContainsGroup(groups, GetGroupName(item)))
				{
					throw new ArgumentException(StringTable.StringLookup.GetString(3338));
				}

				AddToTable(groups, GetGroupName(item), item);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void RemoveGroup(string name)
			{
				RemoveFromTable(groups, name);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void CopyTo(Array list, int index)
			{
				CopyTableTo(groups, list, index);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void CopyGroupsTo(ElementGroup[] list, int index)
			{
				// This helper goes through the ICollection interface instead of calling
				// ListBackedDictionary.CopyTo directly. The cast fails unless the table implements
				// ICollection.
				CopyCollectionTo(groups, list, index);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public IEnumerator GetEnumerator()
			{
				// Enumeration uses the table's GetEntryEnumerator, so it yields whatever entry
				// objects that method produces.
				return (IEnumerator)GetTableEnumerator(groups);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ElementGroupCollection()
			{
				// The runtime preparation call runs before the backing table is created.
				InitializeGroupRuntime();
				groups = new ListBackedDictionary();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetGroupAt(object table, int index)
			{
				return ((ListBackedDictionary)table).GetAt(index);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetGroupByName(object table, object name)
			{
				return ((ListBackedDictionary)table)[name];
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetGroupCount(object table)
			{
				return ((ListBackedDictionary)table).Count;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetSyncRoot(object table)
			{
				return ((ListBackedDictionary)table).SyncRoot;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool GetIsSynchronized(object table)
			{
				return ((ListBackedDictionary)table).IsSynchronized;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool ContainsGroup(object table, object key)
			{
				return ((ListBackedDictionary)table).Contains(key);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetGroupName(object group)
			{
				return ((ElementGroup)group).Name;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void AddToTable(object table, object key, object value)
			{
				((ListBackedDictionary)table).Add(key, value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void RemoveFromTable(object table, object key)
			{
				((ListBackedDictionary)table).Remove(key);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void CopyTableTo(object table, object array, int index)
			{
				((ListBackedDictionary)table).CopyTo((Array)array, index);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void CopyCollectionTo(object collection, object array, int index)
			{
				((ICollection)collection).CopyTo((Array)array, index);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetTableEnumerator(object table)
			{
				return ((ListBackedDictionary)table).GetEntryEnumerator();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InitializeGroupRuntime()
			{
				Bootstrap.Initializer.Prepare();
			}
		}

		internal partial class CsvWriter : IDisposable
		{
			/// <summary>
			/// Kept in step with indentText by the Indent setter.
			/// </summary>
			private int indentLevel;

			private bool quoteValues;

			/// <summary>
			/// Starts as Initial, the enum default of 0. It becomes Writing when a header or
			/// attribute is written and Closed when Close runs.
			/// </summary>
			private WriterState state;

			private char commentChar;

			private char keyValueSeparator;

			/// <summary>
			/// The TextWriter passed to the constructor. Close, Flush, ToString and line output all
			/// go to it.
			/// </summary>
			private object innerWriter;

			private object lineEnding;

			/// <summary>
			/// A StringBuilder holding exactly indentLevel space characters.
			/// </summary>
			private object indentText;

			/// <summary>
			/// Set only when the wrapped writer is a StreamWriter. For any other TextWriter it
			/// stays null, and BaseStream then returns null.
			/// </summary>
			private object baseStream;

			private bool disposed;

			public int Indent
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return indentLevel;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					// A negative value is rejected before any field changes, so indentLevel and
					// indentText stay as they were.
					if (value < 0)
					{
						throw new ArgumentException(StringTable.StringLookup.GetString(3392));
					}
					indentLevel = value;
					// The indent text is cleared and rebuilt to exactly value spaces. Setting
					// Indent to 4 leaves "    " in it, and 0 leaves it empty.
					RemoveBuilderRange(indentText, 0, GetBuilderLength(indentText));
					for (int i = 0; i < value; i++)
					{
						AppendBuilderChar(indentText, ' ');
					}
				}
			}

			public bool QuoteValues
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return quoteValues;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					quoteValues = value;
				}
			}

			public WriterState State
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return state;
				}
			}

			public char CommentChar
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return commentChar;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					commentChar = value;
				}
			}

			public char KeyValueSeparator
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return keyValueSeparator;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					keyValueSeparator = value;
				}
			}

			public Stream BaseStream
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return (Stream)baseStream;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public CsvWriter(TextWriter w)
			{
				InitializeRuntime();
				// The defaults are ';' before a comment and '=' between a key and its value. Both
				// can be changed later through the properties.
				commentChar = ';';
				keyValueSeparator = '=';
				// The line-ending text comes from the string table instead of a literal.
				lineEnding = StringTable.StringLookup.GetString(3450);
				indentText = new StringBuilder();
				innerWriter = w;
				// The as cast yields null for writers such as StringWriter, which skips the
				// base-stream lookup.
				StreamWriter streamWriter = w as StreamWriter;
				if (streamWriter != null)
				{
					baseStream = GetBaseStream(streamWriter);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Close()
			{
				// The state is set to Closed only after CloseWriter returns. If closing throws,
				// the state keeps its earlier value.
				CloseWriter(innerWriter);
				state = WriterState.Closed;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Flush()
			{
				FlushWriter(innerWriter);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string ToString()
			{
				// Forwards to the wrapped writer. With a StringWriter this returns all the text
				// written so far.
				return innerWriter.ToString();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void WriteHeader(string name)
			{
				// The disposal check comes before the state change, so a disposed writer never
				// moves to Writing.
				ThrowIfDisposed();
				state = WriterState.Writing;
				// A header line is the name between two looked-up strings, a prefix and a suffix.
				WriteLine((string)ConcatThreeStrings(StringTable.StringLookup.GetString(3458), name, StringTable.StringLookup.GetString(3464)));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void WriteAttribute(string name, string value)
			{
				ThrowIfDisposed();
				state = WriterState.Writing;
				// Uses the same prefix and suffix framing as WriteHeader, then appends the value
				// passed through FormatComment.
				WriteLine((string)ConcatFourStrings(StringTable.StringLookup.GetString(3458), name, StringTable.StringLookup.GetString(3464), FormatComment(value)));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void WriteNamedValue(string name, string value)
			{
				// Unlike the header and attribute writers, these methods also require a section
				// header to have been written.
				ThrowIfNoHeader();
				// The line is built as the name, the same spacer text on both sides of the
				// key/value separator character, and then the escaped value.
				object[] obj = new object[5]
				{
					name,
					StringTable.StringLookup.GetString(576),
					keyValueSeparator,
					StringTable.StringLookup.GetString(576),
					EscapeField(value)
				};
				// The boxed separator char is turned into text during the concatenation of the
				// array.
				WriteLine((string)ConcatObjectArray(obj));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void WriteNamedValueWithComment(string name, string value, string comment)
			{
				ThrowIfNoHeader();
				// The comment is formatted as an attribute value is, while the value is escaped
				// as a field.
				object[] obj = new object[6]
				{
					name,
					StringTable.StringLookup.GetString(576),
					keyValueSeparator,
					StringTable.StringLookup.GetString(576),
					EscapeField(value),
					FormatComment(comment)
				};
				WriteLine((string)ConcatObjectArray(obj));
			}
		}

		/// <summary>
		/// Element kinds with explicit values. In this code SetElement creates KeyValue elements
		/// and AddComment creates Comment elements.
		/// </summary>
		internal enum ElementKind
		{
			Start = 0,
			KeyValue = 1,
			Comment = 2,
			Value = 3,
			RowEnd = 4
		}

		/// <summary>
		/// Writer states with explicit values. In this code Writing and Closed are assigned, and
		/// Initial is the value a new writer starts with.
		/// </summary>
		internal enum WriterState
		{
			Initial = 0,
			Started = 1,
			Writing = 2,
			Closed = 3,
			Finished = 4
		}
	}
}
