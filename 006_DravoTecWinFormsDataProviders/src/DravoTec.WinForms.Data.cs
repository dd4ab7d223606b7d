/*
 * Describes XML-backed columns (name, type, optional description), keeps them in a simple
 * collection, and reads one column's typed value from an XmlDataProvider's current node.
 * ParseValue casts its argument to XmlDataProvider, takes CurrentNode, and reads the value from a
 * child element or from an attribute. It then converts the text by the column's type code, using
 * the provider's Culture and DateFormat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.XPath;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.DataProviders
{
	public class XmlColumn
	{
		private string name;
		private string description;
		private Type type;
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}

		public Type Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}

		public XmlColumn(string name, Type type)
		{
			this.name = name;
			this.type = type;
		}

		public XmlColumn(string name, Type type, string description)
		{
			this.name = name;
			this.type = type;
			this.description = description;
		}
	}

	public sealed class XmlColumnCollection : ICollection
	{
		private ArrayList items;

		public XmlColumn this[int n]
		{
			get
			{
				return (XmlColumn)this.items[n];
			}
		}

		public void Insert(int index, XmlColumn xmlColumn)
		{
			this.items.Insert(index, xmlColumn);
		}

		public void Add(XmlColumn xmlColumn)
		{
			this.items.Add(xmlColumn);
		}

		public bool IsSynchronized
		{
			get
			{
				return this.items.IsSynchronized;
			}
		}

		public int Count
		{
			get
			{
				return this.items.Count;
			}
		}

		public void CopyTo(Array array, int index)
		{
			this.items.CopyTo(array, index);
		}

		public object SyncRoot
		{
			get
			{
				return this.items.SyncRoot;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		/// <summary>
		/// Only this assembly can create collections; the backing list is created here, so the
		/// indexer and every other member depend on this constructor having run.
		/// </summary>
		internal XmlColumnCollection()
		{
			this.items = new ArrayList();
		}
	}

	internal class XmlColumnDescriptor : TypedDescriptor
	{
		private string name;
		private string displayName;
		private TypeCode typeCode;

		public override string DisplayName
		{
			get
			{
				// Falls back to the column name when no display name was given or it is empty.
				if (!string.IsNullOrEmpty(this.displayName))
				{
					return this.displayName;
				}
				return this.name;
			}
		}

		public XmlColumnDescriptor(string name, Type type, string displayName)
			: base(name, type)
		{
			this.name = name;
			this.displayName = displayName;
			// The type code is computed once here, so each ParseValue call only switches on a
			// cached value.
			this.typeCode = Type.GetTypeCode(type);
		}

		public override object ParseValue(object provider)
		{
			XmlDataProvider xmlDataProvider = (XmlDataProvider)provider;
			string text = null;
			XPathNavigator currentNode = xmlDataProvider.CurrentNode;
			bool hasChildren = currentNode.HasChildren;
			// A node with children is read as elements unless the user explicitly set
			// RowsAsElements, which then overrides that guess.
			if (xmlDataProvider.RowsAsElementsSetByUser)
			{
				hasChildren = xmlDataProvider.RowsAsElements;
			}
			if (hasChildren)
			{
				foreach (XPathNavigator child in currentNode.SelectChildren(XPathNodeType.Element))
				{
					// The first matching child wins, so for <row><p>5</p><p>6</p></row> column p
					// reads "5".
					if (child.Name == this.name)
					{
						text = child.Value;
						break;
					}
				}
				if (text == null)
				{
					return null;
				}
			}
			else
			{
				// Attributes are looked up in the node's own namespace; a missing or empty
				// attribute gives null even for string columns.
				text = currentNode.GetAttribute(this.name, currentNode.NamespaceURI);
				if (string.IsNullOrEmpty(text))
				{
					return null;
				}
			}
			// An empty child element gives null for non-string types instead of making Parse
			// throw, while a string column gets "".
			if (this.typeCode != TypeCode.String && text.Length == 0)
			{
				return null;
			}
			switch (this.typeCode)
			{
			case TypeCode.Boolean:
				// bool.Parse accepts only "True" or "False" (any case) and throws on other text
				// such as "1".
				return bool.Parse(text);
			case TypeCode.Byte:
				return byte.Parse(text, xmlDataProvider.Culture);
			case TypeCode.Int16:
				return short.Parse(text, xmlDataProvider.Culture);
			case TypeCode.Int32:
				return int.Parse(text, xmlDataProvider.Culture);
			case TypeCode.Single:
				return float.Parse(text, xmlDataProvider.Culture);
			case TypeCode.Double:
				return double.Parse(text, xmlDataProvider.Culture);
			case TypeCode.DateTime:
				// The text must match DateFormat exactly or a FormatException is thrown.
				return DateTime.ParseExact(text, xmlDataProvider.DateFormat, xmlDataProvider.Culture);
			default:
				// Unlisted type codes such as Int64 or Decimal come back as the raw string.
				return text;
			}
		}
	}
}
