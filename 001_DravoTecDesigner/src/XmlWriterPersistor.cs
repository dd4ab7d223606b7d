/*
 * Writes persisted settings as indented XML text to a stream. Start emits the declaration and the
 * root element and Dispose closes it, so every other call must fall between those two. Opening
 * tags are buffered in pending rather than written at once. The first value actually written
 * flushes them, and when an element closes with nothing written inside, its buffered tag is either
 * dropped or turned into a self-closing tag. Values equal to their defaults are skipped; objects
 * are written through IPersistable.Serialize or, for collections and arrays, item by item as ITEM
 * elements.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;

namespace DravoTec.Designer
{
    internal sealed class XmlWriterPersistor : IPersistBase
    {
        private TextWriter writer;
        private PersFlags flags;
        private int fileContents;
        /// <summary>
        /// Prepended to value element names while an object is written with PrefixName, so that
        /// object's values appear flat inside the parent element.
        /// </summary>
        private string prefix;
        /// <summary>
        /// Opening tags, with their tab indentation, that have not been written yet; the buffer is
        /// emptied when a value is written or when a closing element discards or self-closes them.
        /// </summary>
        private StringBuilder pending;
        /// <summary>
        /// Current nesting depth, which is the tab count for each line written.
        /// </summary>
        private int indent;
        private int fileVersion;
        private CultureInfo culture;
        private string rootName;
        /// <summary>
        /// Open elements in nesting order, so EndElement knows which tag name and markup length
        /// belong to the element it closes.
        /// </summary>
        private ElementStack elementStack;

        public XmlWriterPersistor(Stream stream, CultureInfo culture, PersFlags flags)
        {
            this.writer = new StreamWriter(stream, Encoding.UTF8);
            // User is always added to the flags passed in.
            this.flags = PersFlags.User | flags;
            this.pending = new StringBuilder(0x100);
            // A null culture falls back to the current culture, which then formats every value
            // written.
            this.culture = (culture == null) ? CultureInfo.CurrentCulture : culture;
            this.elementStack = new ElementStack();
        }

        public bool Start(object target, string name, PersFlags flags)
        {
            this.rootName = name;
            this.writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            this.writer.WriteLine("<{0}>", this.rootName);
            // Content sits one tab inside the root element.
            this.indent++;
            this.elementStack.Clear();
            return true;
        }

        private void WriteIndentedLine(string format, params object[] args)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append('\t', this.indent);
            this.writer.Write(builder);
            this.writer.WriteLine(format, args);
        }

        /// <summary>
        /// Writes one value as an element, or as bare text when name is null, and returns whether
        /// anything was written.
        /// </summary>
        private bool WriteValue(string name, object value, object defaultValue)
        {
            if (value == null)
            {
                return false;
            }
            // Boxed Equals compares the type as well as the value, so the default must be boxed as
            // the same type; the Font overload casts Size to double to match its 8.0 default.
            if (value.Equals(defaultValue))
            {
                return false;
            }
            // Any write first forces out the buffered opening tags of the enclosing elements, so
            // parents appear only once they have content.
            this.FlushPending();
            if (name == null)
            {
                this.WriteIndentedLine("{0}", new object[] { SecurityElement.Escape(Convert.ToString(value, this.culture)) });
                return true;
            }
            // The element name is the prefix followed by the upper-cased name: prefix "BORDER" and
            // name "Width" give "<BORDERWIDTH>5</BORDERWIDTH>". The text is escaped with
            // SecurityElement.Escape.
            this.WriteIndentedLine("<{2}{0}>{1}</{2}{0}>", new object[] { name.ToUpper(this.culture), SecurityElement.Escape(Convert.ToString(value, this.culture)), this.prefix });
            return true;
        }

        private void FlushPending()
        {
            if (this.pending.Length != 0)
            {
                this.writer.Write(this.pending);
                this.pending.Length = 0;
            }
        }

        /// <summary>
        /// Each Serialize overload returns true only when a value was written; writing never
        /// changes the ref value.
        /// </summary>
        public bool Serialize(string name, ref bool value, bool defaultValue)
        {
            return this.WriteValue(name, value, defaultValue);
        }

        bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
        {
            return this.WriteValue(name, value, defaultValue);
        }

        bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
        {
            return this.WriteValue(name, value, defaultValue);
        }

        bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
        {
            return this.WriteValue(name, value, defaultValue);
        }

        bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
        {
            return this.WriteValue(name, value, defaultValue);
        }

        public bool Serialize(string name, ref string value)
        {
            return this.WriteValue(name, value, null);
        }

        bool IPersistBase.Serialize(string name, ref Color value)
        {
            // Empty colors are skipped. Named colors are written by name, and other colors as "#"
            // plus their ARGB hex Name, such as "#ff336699".
            if (value.IsEmpty)
            {
                return false;
            }
            if (value.IsNamedColor)
            {
                return this.WriteValue(name, value.Name, null);
            }
            return this.WriteValue(name, "#" + value.Name, null);
        }

        bool IPersistBase.Serialize(string name, ref Point value)
        {
            // An empty point (0,0) is skipped; otherwise Point.ToString gives text such as
            // "{X=3,Y=4}".
            return (!value.IsEmpty && this.WriteValue(name, value.ToString(), null));
        }

        bool IPersistBase.Serialize(string name, ref Image value)
        {
            // Images are never written.
            return false;
        }

        bool IPersistBase.Serialize(string name, ref Font value)
        {
            if (value == null)
            {
                return false;
            }
            // The buffer length is saved so the font's opening tag can be cut out again if no
            // property differs from its default.
            int length = this.pending.Length;
            string str = name.ToUpper(this.culture);
            // The opening tag is buffered rather than written, and indent rises for the property
            // lines.
            this.pending.Append((char) 9, this.indent++);
            this.pending.Append(string.Format(this.culture, "<{0}>\r\n", new object[] { str }));
            string fontName = value.Name;
            float size = value.Size;
            bool bold = value.Bold;
            bool italic = value.Italic;
            bool underline = value.Underline;
            bool strikeout = value.Strikeout;
            // Each WriteValue call that writes something flushes pending, which now includes the
            // font's tag.
            this.WriteValue("Name", fontName, "Arial");
            this.WriteValue("Size", (double) size, 8.0);
            this.WriteValue("Bold", bold, false);
            this.WriteValue("Italic", italic, false);
            this.WriteValue("Underline", underline, false);
            this.WriteValue("Strikeout", strikeout, false);
            this.indent--;
            // A buffer that is still non-empty means all six properties matched their defaults
            // (Arial, 8, not bold, italic, underlined or struck out). The buffer is then cut back
            // to its earlier length and nothing is output, yet true is still returned.
            if (this.pending.Length != 0)
            {
                this.pending.Length = length;
                return true;
            }
            this.WriteIndentedLine("</{0}>", new object[] { str });
            return true;
        }

        public Enum SerializeEnum(string name, Enum value, Enum defaultValue)
        {
            this.WriteValue(name, value, defaultValue);
            // The enum comes back unchanged, and the caller is not told whether it was written.
            return value;
        }

        Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
        {
            return this.SerializeEnum(name, value, defaultValue);
        }

        public object Serialize(string name, object value, string typeName, ObjFlags flags)
        {
            // Writes an object with no extra attributes, using the rules in SerializeObject.
            return this.SerializeObject(name, value, typeName, null, flags);
        }

        PersFlags IPersistBase.Flags
        {
            get
            {
                return this.flags;
            }
            set
            {
                this.flags = value;
            }
        }

        int IPersistBase.FileContents
        {
            get
            {
                return this.fileContents;
            }
            set
            {
                this.fileContents = value;
            }
        }

        int IPersistBase.FileVersion
        {
            get
            {
                return this.fileVersion;
            }
            set
            {
                this.fileVersion = value;
            }
        }

        CultureInfo IPersistBase.Culture
        {
            get
            {
                return this.culture;
            }
            set
            {
                this.culture = value;
            }
        }

        /// <summary>
        /// Closes the root element opened by Start and flushes the writer; this method does not
        /// close the writer or the stream.
        /// </summary>
        public void Dispose()
        {
            this.indent--;
            this.writer.WriteLine("</{0}>", this.rootName);
            this.writer.Flush();
        }

        public bool CanSerialize(string name)
        {
            return true;
        }

        EventHandler IPersistBase.CreateObjectDelegate
        {
            get
            {
                // No object-creation callback is used when writing, and any value assigned here is
                // ignored.
                return null;
            }
            set
            {
            }
        }

        public bool OpenElement(string name)
        {
            return this.BeginElement(name, string.Empty);
        }

        /// <summary>
        /// Buffers the opening tag instead of writing it, so that EndElement can drop or self-close
        /// an element that ends up empty. The number of tabs appended equals indent before it is
        /// raised, and EndElement relies on that when it cuts the tag back out.
        /// </summary>
        private bool BeginElement(string name, string attributes)
        {
            if (attributes == null)
            {
                attributes = string.Empty;
            }
            name = name.ToUpper();
            this.pending.Append((char) 9, this.indent++);
            string str = string.Format(this.culture, "<{0}{1}>\r\n", new object[] { name, attributes });
            this.pending.Append(str);
            this.elementStack.Push(new ElementEntry(name, str));
            return true;
        }

        public void CloseElement()
        {
            this.EndElement(true);
        }

        /// <summary>
        /// Closes the innermost element. An empty pending buffer means something inside was written
        /// and flushed, so a closing tag follows. Otherwise nothing was written inside: with
        /// discardEmpty false the tag becomes self-closing; with it true the tag is removed and
        /// false is returned.
        /// </summary>
        private bool EndElement(bool discardEmpty)
        {
            ElementEntry entry = this.elementStack.Pop();
            this.indent--;
            if (this.pending.Length == 0)
            {
                this.WriteIndentedLine("</{0}>", new object[] { entry.name });
                return true;
            }
            if (!discardEmpty)
            {
                // The buffered markup ends in ">\r\n", so inserting at Length - 3 turns <ITEM
                // index="2"> into <ITEM index="2"/>.
                this.pending.Insert(this.pending.Length - 3, '/');
                this.FlushPending();
                return true;
            }
            // Removes this element's markup and its tabs. indent has already been lowered, so it
            // equals the tab count that BeginElement appended; the tags of enclosing elements stay
            // buffered.
            this.pending.Length -= entry.markup.Length + this.indent;
            return false;
        }

        /// <summary>
        /// Writes value inside its own element and then closes it; returns value, or null when
        /// value is null.
        /// </summary>
        private object SerializeObject(string name, object value, string typeName, string attributes, ObjFlags flags)
        {
            bool opened = false;
            if (value == null)
            {
                return null;
            }
            if (name != null)
            {
                name = name.ToUpper(this.culture);
            }
            // No element is opened when name is null or when PrefixName or NoName is set; the
            // object's values then go straight into the enclosing element.
            if ((name != null) && ((flags & (ObjFlags.PrefixName | ObjFlags.NoName)) == 0))
            {
                string elementAttributes = (attributes != null) ? attributes : string.Empty;
                // A type attribute is added unless typeName was passed in or NoType is set; a
                // typeName passed in is itself never written.
                if ((typeName == null) && ((flags & ObjFlags.NoType) == 0))
                {
                    Type type = value.GetType();
                    typeName = type.ToString();
                    Assembly assembly = type.Assembly;
                    // An assembly attribute is added only for External objects from an assembly
                    // other than this one, and PersFlags.FullName decides its form.
                    if (((flags & ObjFlags.External) == 0) || (assembly == this.GetType().Assembly))
                    {
                        elementAttributes = elementAttributes + string.Format(this.culture, " type=\"{0}\"", new object[] { typeName });
                    }
                    else
                    {
                        elementAttributes = elementAttributes + string.Format(this.culture, " type=\"{0}\" assembly=\"{1}\"", new object[] { typeName, this.GetAssemblyName(assembly) });
                    }
                }
                this.BeginElement(name, elementAttributes);
                opened = true;
            }
            IPersistable persistable = value as IPersistable;
            if (persistable != null)
            {
                string savedPrefix = null;
                // With PrefixName, the prefix grows by the upper-cased name for the duration of
                // the call and is then restored, so prefixes chain: "BORDER" followed by "TOP"
                // gives "BORDERTOP".
                if ((flags & ObjFlags.PrefixName) != 0)
                {
                    savedPrefix = this.prefix;
                    if (this.prefix != null)
                    {
                        this.prefix = this.prefix + name;
                    }
                    else
                    {
                        this.prefix = name;
                    }
                }
                persistable.Serialize(true, this);
                if ((flags & ObjFlags.PrefixName) != 0)
                {
                    this.prefix = savedPrefix;
                }
            }
            // An object can be both persistable and a collection; its items are then written after
            // its own values.
            if ((flags & (ObjFlags.Collection | ObjFlags.Array)) != 0)
            {
                this.SerializeItems(value, flags);
            }
            if (opened)
            {
                bool discardEmpty;
                // External objects always keep their element, self-closed when empty. For other
                // objects an empty element is dropped only when the caller passed no attributes.
                // The type attribute added above does not count, so an empty typed object leaves
                // no trace.
                if ((flags & ObjFlags.External) != 0)
                {
                    discardEmpty = false;
                }
                else
                {
                    discardEmpty = string.IsNullOrEmpty(attributes);
                }
                this.EndElement(discardEmpty);
            }
            return value;
        }

        /// <summary>
        /// Writes each non-null item of an IEnumerable as an ITEM element; values that are not
        /// enumerable are ignored.
        /// </summary>
        private void SerializeItems(object value, ObjFlags flags)
        {
            IEnumerable items = value as IEnumerable;
            IListPersist listPersist = value as IListPersist;
            ObjFlags itemFlags = 0;
            // Items get no type attribute unless ItemType is set.
            if ((flags & ObjFlags.ItemType) == 0)
            {
                itemFlags = ObjFlags.NoType;
            }
            if (items == null)
            {
                return;
            }
            string[] indexNames = null;
            int indexCount = 0;
            if (listPersist != null)
            {
                // IListPersist supplies the names of the index attributes, and their count bounds
                // the loop below.
                indexCount = listPersist.GetIndexes(out indexNames);
            }
            int position = 0;
            IEnumerator enumerator = items.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    object current = enumerator.Current;
                    if (current == null)
                    {
                        // Null items are skipped but still advance position, so the indices of
                        // later items stay aligned.
                        position++;
                        continue;
                    }
                    object item = current;
                    Type type = current.GetType();
                    StringBuilder builder = new StringBuilder();
                    if (listPersist != null)
                    {
                        int[] indexes;
                        // The list maps each enumerated entry to its index values and to the
                        // object actually written. When no index array comes back, position fills
                        // every index. Names {"row","col"} with indexes {2,5} give row="2"
                        // col="5".
                        listPersist.EnumeratedItemToIndex(current, out indexes, out item);
                        for (int i = 0; i < indexCount; i++)
                        {
                            int index = (indexes != null) ? indexes[i] : position;
                            builder.Append(string.Format(this.culture, " {0}=\"{1}\"", new object[] { indexNames[i], index }));
                        }
                        this.SerializeObject("ITEM", item, null, builder.ToString(), itemFlags);
                    }
                    else
                    {
                        if ((flags & ObjFlags.Array) != 0)
                        {
                            builder.Append(string.Format(this.culture, " index=\"{0}\"", new object[] { position }));
                        }
                        // Simple types are turned into text by their TypeConverter in the writer's
                        // culture. EndElement(false) keeps the ITEM as a self-closing tag even
                        // when no text was written.
                        if (TypeSerializationHelper.IsSimpleType(type))
                        {
                            TypeConverter converter = TypeDescriptor.GetConverter(type);
                            this.BeginElement("ITEM", builder.ToString());
                            this.WriteValue(null, converter.ConvertTo(null, this.culture, item, typeof(string)), null);
                            this.EndElement(false);
                        }
                        else
                        {
                            this.SerializeObject("ITEM", item, null, builder.ToString(), itemFlags);
                        }
                    }
                    position++;
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        private string GetAssemblyName(Assembly assembly)
        {
            return TypeSerializationHelper.GetAssemblyName(assembly, (this.flags & PersFlags.FullName) != 0);
        }

        /// <summary>
        /// A typed wrapper over a Stack of ElementEntry; Pop on an empty stack throws
        /// InvalidOperationException.
        /// </summary>
        private class ElementStack
        {
            private Stack stack = new Stack();

            public void Push(XmlWriterPersistor.ElementEntry entry)
            {
                this.stack.Push(entry);
            }

            public XmlWriterPersistor.ElementEntry Pop()
            {
                return (XmlWriterPersistor.ElementEntry) this.stack.Pop();
            }

            public void Clear()
            {
                this.stack.Clear();
            }
        }

        /// <summary>
        /// Holds the name and full buffered opening markup of an open element; the markup length
        /// tells EndElement how much to cut from pending.
        /// </summary>
        private class ElementEntry
        {
            public string name;
            public string markup;

            public ElementEntry(string name, string markup)
            {
                this.name = name;
                this.markup = markup;
            }
        }
    }
}
