using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.DataProviders
{
	/// <summary>
	/// XML implementation of <see cref="DravoTec.WinForms.Internal.IDataProvider"/>
	/// <para>
	/// This provider can be used with <see cref="DravoTec.WinForms.DataEngine"/>, <see cref="DravoTec.WinForms.Chart.DataSourceID"/> and <see cref="DravoTec.WinForms.Chart.DataSource"/> to populate
	/// a chart with XML from files, resources, strings etc.
	/// </para>
	/// </summary>
	public class XmlDataProvider : IDataProvider
	{
        #region Fields

        private bool bRowsAsElements;
        private bool bRowsAsElementsSetByUser;
        IEnumerator currentNodes;
        XmlColumnCollection columns;
        XmlNode currentNode;
        XPathNavigator columnsNode;
        CultureInfo culture;
        XmlDocument document;
        string dateFormat;

        #endregion Fields 

        #region Constructors

        /// <summary>
		/// Initializes a new instance of the <see cref="XmlDataProvider"/> class.
		/// </summary>
		public XmlDataProvider()
			{
			document = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the document are never
			// fetched.
			document.XmlResolver = null;
            // A fixed default culture makes parsing independent of the machine's regional settings
            // until Culture is replaced.
            culture = new CultureInfo("en-US");
            dateFormat = null;
			currentNodes = null;
            bRowsAsElementsSetByUser = false;
            }

        #endregion Constructors 

        #region Properties

        /// <summary>
        /// Gets or sets the date format that will be used to to parse date values formatted as strings in the XML.
        /// By default, a parser uses <see cref="DateFormat"/>.<see cref="DateTimeFormatInfo.ShortDatePattern">DateTimeFormatInfo.ShortDatePattern</see>
        /// of the <see cref="Culture"/>.
        /// </summary>
        /// <value>The date format.</value>
		public string DateFormat
        {
            get { return dateFormat; }
            set {  dateFormat = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="CultureInfo"/> instance used by the parser to populate the <see cref="XmlColumnCollection"/>.
        /// </summary>
        /// <value>The culture.</value>
		public CultureInfo Culture
        {
            get { return culture; }
            set { culture = value; }
        }

        internal bool RowsAsElementsSetByUser
        {
            get { return bRowsAsElementsSetByUser; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether a row (a flat structure of XML elements of a single record) should be composed of child XML elements of a container
        /// as opposed to child XML attributes. The provider can automatically determine this value looking at the immediate XML structure
        /// of a container. However, some ambiguos structures force the developer to instruct the parser as to how the should be handling
        /// a row.
        /// </summary>
        /// <value>Use elements to represent each field of a row.</value>
        public bool RowsAsElements
        {
            get { return bRowsAsElements; }
            set { bRowsAsElements = value; bRowsAsElementsSetByUser = true; }
        }

        /// <summary>
        /// Rows come either from an enumerator set by Load(XmlNodeList) or Load(IEnumerable), or
        /// from walking the loaded document. The enumerator takes precedence.
        /// </summary>
        internal XPathNavigator CurrentNode
        {
			get 
			{
                if (currentNodes == null)
                {
                    if (currentNode == null)
                        return null;
                    return currentNode.CreateNavigator();
                }

                // Enumerated items may be navigators or XmlNodes. Anything else yields null.
                object obj = currentNodes.Current;

                if (obj is XPathNavigator)
                    return obj as XPathNavigator;

                if (obj is XmlNode)
                    return (obj as XmlNode).CreateNavigator();

                return null;
			}
        }

        /// <summary>
        /// Loads data into the data provider from an XML string.
        /// </summary>
        /// <param name="xml">XML string text which represents a data branch with columns and rows.</param>
        /// <seealso cref="XmlColumnCollection"/>
        public void LoadXml(string xml)
        {
            document.LoadXml(xml);
        }

        /// <summary>
        /// Loads XML document from a file as a data source for the chart.
        /// </summary>
        /// <param name="fileName">Full path+name of an XML file.</param>
        public void Load(string fileName)
        {
            document.Load(fileName);
        }

        /// <summary>
        /// Loads XML document from a <see cref="Stream"/>.
        /// </summary>
        /// <param name="stream"><see cref="Stream"/> that will provide XML text.</param>
        public void Load(Stream stream)
        {
            document.Load(stream);
        }

        /// <summary>
        /// Implements loading an XML data from a collection of <see cref="XmlNode"/> objects.
        /// </summary>
        /// <param name="nodeList">List of ROW nodes.</param>
        public void Load(XmlNodeList nodeList)
        {
            // Only the rows change here, so column definitions must come from Columns or an
            // earlier source.
            currentNodes = nodeList.GetEnumerator();
        }

        /// <summary>
        /// Implements loading an XML data from a collection of <see cref="IXPathNavigable"/> objects.
        /// </summary>
        /// <param name="enumerable">Collection of COLUMNS and ROW nodes.</param>
        public void Load(System.Collections.IEnumerable enumerable)
        {
			List<XPathNavigator> list = new List<XPathNavigator>();

			XPathNavigator nav;
			foreach (object item in enumerable)
            {
                IXPathNavigable node = (IXPathNavigable)item;
                nav = node.CreateNavigator();
                // Node names are matched case-insensitively. Nodes that are neither COLUMNS nor
                // ROW are ignored, and a later COLUMNS replaces an earlier one.
                if (nav.Name.Equals("COLUMNS", StringComparison.OrdinalIgnoreCase))
                {
                    columnsNode = nav;
                    continue;
                }
                if (nav.Name.Equals("ROW", StringComparison.OrdinalIgnoreCase))
                {
                    list.Add(nav);
                    continue;
                }
            }

			// If no ROW nodes were found, any previously loaded row enumerator is kept.
			if(list.Count > 0)
				currentNodes = list.GetEnumerator();
        }

        /// <summary>
        /// Gets a collection of columns that define an order of values in each row of data.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Each column is represented as an XML element also:
        /// </para>
        /// <para>
        /// <code>&lt;COLUMNS&gt;
        /// &lt;COLUMN NAME="Series" TYPE="string" DESCRIPTION="This is an optional description for a column providing valuable information"/&gt;
        /// &lt;COLUMN NAME="Value1" TYPE="double"/&gt;
        /// &lt;COLUMN NAME="Value2" TYPE="double"/&gt;
        /// &lt;COLUMN NAME="Value3" TYPE="double"/&gt;
        /// &lt;COLUMN NAME="Value4" TYPE="double"/&gt;
        /// &lt;/COLUMNS&gt;</code>
        /// </para>
        /// </remarks>
        /// <value>The columns.</value>
		public XmlColumnCollection Columns
        {
            get
            {
                if(columns == null)
                    columns = new XmlColumnCollection();
                return columns;
            }
        }

        object IDataProvider.Current
        {
            get 
			{
                return this; 
            }
        }

        /// <summary>
        /// Columns come from the first source available: the Columns collection, then a COLUMNS
        /// node from Load(IEnumerable), then a COLUMNS element under the document root.
        /// </summary>
        PropertyDescriptorCollection IDataProvider.GetItemProperties()
        {
            int i = 0;

			PropertyDescriptor[] tds = null;

            // default date format comes from the culture
            if(dateFormat == null)
                dateFormat = culture.DateTimeFormat.ShortDatePattern;

            // collect names and data types of the columns
            if (this.columns != null && columns.Count > 0)
            {
                tds = new PropertyDescriptor[columns.Count];

                foreach (XmlColumn col in columns)
                    tds[i++] = new XmlColumnDescriptor(col.Name, col.Type, col.Description);
            }
            else
            {
                XPathNodeIterator xpathNavigator = null;
                if (columnsNode != null)
                    xpathNavigator = columnsNode.SelectChildren("COLUMN", columnsNode.NamespaceURI);
                else if (document.DocumentElement != null)
                {
                    XmlElement columnsElement = document.DocumentElement["COLUMNS"];
                    if (columnsElement != null)
                    {
                        XPathNavigator navigator = columnsElement.CreateNavigator();
                        xpathNavigator = navigator.SelectChildren("COLUMN", navigator.NamespaceURI);
                    }
                }

                if (xpathNavigator != null)
                {
                    // The array is sized from the COLUMN child count, so every child fills one
                    // slot.
                    tds = new PropertyDescriptor[xpathNavigator.Count];
                    foreach (XPathNavigator column in xpathNavigator)
                    {
                        string name = column.GetAttribute("NAME", column.NamespaceURI);
                        string type = column.GetAttribute("TYPE", column.NamespaceURI);
                        string description = column.GetAttribute("DESCRIPTION", column.NamespaceURI);

                        // Both NAME and TYPE are required, while DESCRIPTION may be missing.
                        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(type))
                            throw new Exception(ResourceStrings.GetString("InvalidColumnAttrs"));

                        tds[i++] = new XmlColumnDescriptor(name, GetColumnType(type), description);
                    }
                }
            }

            // raise an eyebrow when columns have not been found
            if (tds == null || tds.Length == 0)
            {
                throw new Exception(ResourceStrings.GetString("InvalidXmlFile"));
            }
            // done
            return new PropertyDescriptorCollection(tds);
        }

        int IDataProvider.Position
        {
            set {  }
            // Position and Count are unknown here. Rows are only discovered by calling MoveNext.
            get { return -1; }
        }

        int IDataProvider.Count
        {
            get { return -1; }
        }

        bool IDataProvider.MoveNext()
        {
            // Any failure, such as a document with no root element, ends iteration instead of
            // propagating.
            try
            {
                if (currentNodes != null)
                    return currentNodes.MoveNext();

                // The first call takes the root's first ROW child. Later calls move to the next
                // sibling whatever its name.
                if (currentNode == null)
                    currentNode = document.DocumentElement["ROW"];
                else
                    currentNode = currentNode.NextSibling;

                return (currentNode != null) ? true : false;
            }
            catch
            {
                return false;
            }
        }

        DataProviderFlags IDataProvider.Flags
        {
            get
            {
                return DataProviderFlags.Columnar;
            }
        }

        event DataChangedEventHandler IDataProvider.DataChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Produces System.Type's according to XML Schema types.
        /// </summary>
        /// <param name="type">XML Schema type.</param>
        /// <returns>The equivalent .NET System.Type.</returns>
        Type GetColumnType(string type)
        {
            // Type names are case-insensitive, so "Double" and "DOUBLE" both map to double. Any
            // name not listed throws.
            switch (type.ToLower(culture))
            {
                case "string":
                    return typeof(string);
                case "integer":
                    return typeof(int);
                case "double":
                    return typeof(double);
                case "short":
                    return typeof(short);
                case "float":
                    return typeof(float);
                case "boolean":
                    return typeof(bool);
                case "byte":
                    return typeof(byte);
                case "date":
                    return typeof(DateTime);
                default:
                    throw new Exception(ResourceStrings.GetString("InvalidColumnType"));
            }
        }

        #endregion Properties 
    }
}
