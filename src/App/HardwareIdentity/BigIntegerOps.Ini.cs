using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;

namespace App.HardwareIdentity
{
	internal sealed partial class BigIntegerOps
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetGroups(object document) => ((ChunkReader)document).Groups;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddGroup(object groups, object group) => ((ElementGroupCollection)groups).AddGroup((ElementGroup)group);

		/// <summary>
		/// An INI-style document: named groups of elements, loaded through
		/// <see cref="DelimitedReader"/> and saved through <see cref="CsvWriter"/>.
		/// </summary>
		internal sealed class ChunkReader
		{
			private object groups;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ChunkReader()
			{
				groups = new ElementGroupCollection();
			}

			/// <summary>
			/// Loads the document from the stream's current position to its end. The stream is
			/// left open.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public ChunkReader(Stream stream)
			{
				groups = new ElementGroupCollection();
				Load(new DelimitedReader(new StreamReader(stream)));
			}

			/// <summary>
			/// Loads the document from the file at the given path, which is closed afterwards.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public ChunkReader(string path)
			{
				groups = new ElementGroupCollection();
				DelimitedReader reader = new DelimitedReader(path);
				try
				{
					Load(reader);
				}
				finally
				{
					CloseReader(reader);
				}
			}

			public ElementGroupCollection Groups
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return (ElementGroupCollection)groups;
				}
			}

			/// <summary>
			/// Writes every group with its elements, in order, and flushes the writer. The writer
			/// is left open.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Save(TextWriter textWriter)
			{
				CsvWriter writer = new CsvWriter(textWriter);
				for (int i = 0; i < Groups.Count; i++)
				{
					ElementGroup group = Groups[i];
					writer.WriteHeader(group.Name);
					for (int j = 0; j < group.Count; j++)
					{
						Element element = group.GetElementAt(j);
						if (element.GetKind() == ElementKind.Comment)
						{
							// A comment entry with null text is a blank line.
							writer.WriteComment(element.GetComment());
						}
						else if (element.GetComment() == null)
						{
							writer.WriteNamedValue(element.Name, element.GetValue());
						}
						else
						{
							writer.WriteNamedValueWithComment(element.Name, element.GetValue(), element.GetComment());
						}
					}
				}
				writer.Flush();
			}

			/// <summary>
			/// Adds each section as a group, and each key, comment and blank line to the group
			/// before it; lines before the first section belong to no group and are skipped.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void Load(DelimitedReader reader)
			{
				ElementGroup group = null;
				// A blank run at the very end of the input still reports a value, so the state
				// is checked as well.
				while (reader.ReadValue() && reader.GetState() != ReaderState.Finished)
				{
					switch (reader.GetKind())
					{
						case ElementKind.RowEnd:
							// A section named again continues the group already read.
							group = Groups[reader.GetName()];
							if (group == null)
							{
								group = new ElementGroup(reader.GetName());
								Groups.AddGroup(group);
							}
							break;

						case ElementKind.Value:
							if (group != null)
							{
								group.SetCommentedElement(reader.GetName(), reader.GetValue(), reader.GetComment());
							}
							break;

						default:
							if (group != null)
							{
								if (reader.GetComment() != null)
								{
									group.AddComment(reader.GetComment());
								}
								else
								{
									group.AddBlankLine();
								}
							}
							break;
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void CloseReader(object reader) => ((DelimitedReader)reader).Close();
		}

		/// <summary>
		/// One entry of a group: a key with its value, or a comment (null text for a blank line).
		/// </summary>
		internal sealed class Element
		{
			private string name;

			private string value;

			private ElementKind kind;

			private string comment;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public Element(string name, string value, ElementKind kind, string comment)
			{
				this.name = name;
				this.value = value;
				this.kind = kind;
				this.comment = comment;
			}

			public string Name
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return name;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetValue() => value;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetValue(string value) => this.value = value;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ElementKind GetKind() => kind;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetComment() => comment;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetComment(string comment) => this.comment = comment;
		}

		internal sealed partial class ElementGroup
		{
			private string name;

			private object elementTable;

			// Number for the next comment entry's key.
			private int nextNumber;

			// Comment given to entries that SetElement updates; no caller sets it.
			private string currentComment;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ElementGroup(string name)
			{
				InitializeRuntime();
				this.name = name;
				elementTable = new ListBackedDictionary();
			}

			public string Name
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return name;
				}
			}

			public int Count
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return GetTableCount(elementTable);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public Element GetElementAt(int index) => (Element)GetTableItemAt(elementTable, index);

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool ContainsElement(string name) => TableContains(elementTable, name);

			/// <summary>
			/// Gets the value stored under the key, or null when the group has no such entry.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetValue(string key)
			{
				object element = GetTableItem(elementTable, key);
				if (element == null)
				{
					return null;
				}
				return (string)GetElementValue(element);
			}

			/// <summary>
			/// Gets the keys of the key/value entries in table order; comment entries are left out.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetKeys()
			{
				ArrayList keys = new ArrayList();
				for (int i = 0; i < GetTableCount(elementTable); i++)
				{
					object element = GetTableItemAt(elementTable, i);
					if (GetElementKind(element) == ElementKind.KeyValue)
					{
						ListAdd(keys, GetElementName(element));
					}
				}
				string[] result = new string[ListCount(keys)];
				ListCopyTo(keys, result, 0);
				return result;
			}

			/// <summary>
			/// Sets a key's value and comment: an existing entry is updated in place, otherwise a
			/// new entry is appended. Returns the entry.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Element SetCommentedElement(string key, string value, string comment)
			{
				Element element;
				if (ContainsElement(key))
				{
					element = (Element)GetTableItem(elementTable, key);
					SetElementValue(element, value);
					SetElementComment(element, comment);
					return element;
				}
				element = new Element(key, value, ElementKind.KeyValue, comment);
				TableAdd(elementTable, key, element);
				return element;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool TableContains(object table, object key) => ((ListBackedDictionary)table).Contains(key);
		}

		internal sealed partial class ListBackedDictionary
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public ListBackedDictionary()
			{
				hashTable = new Hashtable();
				entries = new ArrayList();
			}

			/// <summary>
			/// Gets the value at the given position; an index out of range throws
			/// ArgumentOutOfRangeException.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public object GetAt(int index) => ((DictionaryEntry)GetListItemAt(entries, index)).Value;

			/// <summary>
			/// Gets the position of the key in the entry list, or -1 when it is not there.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public int IndexOfKey(object key)
			{
				for (int i = 0; i < GetListCount(entries); i++)
				{
					if (((DictionaryEntry)GetListItemAt(entries, i)).Key.Equals(key))
					{
						return i;
					}
				}
				return -1;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetHashItem(object table, object key) => ((Hashtable)table)[key];

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetHashItem(object table, object key, object value) => ((Hashtable)table)[key] = value;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool HashContainsKey(object table, object key) => ((Hashtable)table).ContainsKey(key);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void HashAdd(object table, object key, object value) => ((Hashtable)table).Add(key, value);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void HashRemove(object table, object key) => ((Hashtable)table).Remove(key);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void HashClear(object table) => ((Hashtable)table).Clear();

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void HashCopyTo(object table, object array, int index) => ((Hashtable)table).CopyTo((Array)array, index);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetListItemAt(object list, int index) => ((ArrayList)list)[index];

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetListItemAt(object list, int index, object value) => ((ArrayList)list)[index] = value;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetListCount(object list) => ((ArrayList)list).Count;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int ListAdd(object list, object item) => ((ArrayList)list).Add(item);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void ListInsert(object list, int index, object item) => ((ArrayList)list).Insert(index, item);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void ListRemoveAt(object list, int index) => ((ArrayList)list).RemoveAt(index);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void ListClear(object list) => ((ArrayList)list).Clear();
		}

		/// <summary>
		/// Walks a list of <see cref="DictionaryEntry"/> items in list order.
		/// </summary>
		internal sealed class DictionaryEntryEnumerator : IDictionaryEnumerator, IEnumerator
		{
			private object list;

			private int index;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public DictionaryEntryEnumerator(ArrayList list)
			{
				this.list = list;
				index = -1;
			}

			public object Current
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return Entry;
				}
			}

			public DictionaryEntry Entry
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return (DictionaryEntry)ListBackedDictionary.GetListItemAt(list, index);
				}
			}

			public object Key
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return Entry.Key;
				}
			}

			public object Value
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return Entry.Value;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool MoveNext()
			{
				index++;
				return index < ListBackedDictionary.GetListCount(list);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Reset()
			{
				index = -1;
			}
		}

		internal partial class CsvWriter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InitializeRuntime()
			{
				Bootstrap.Initializer.Prepare();
			}
		}
	}
}
