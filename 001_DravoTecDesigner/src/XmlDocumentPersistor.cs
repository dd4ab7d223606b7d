/*
 * Reads persisted settings from an XML document loaded from a stream. Elements are child nodes,
 * values are their trimmed text, and named values are attributes. currentNode marks the position:
 * TransformObject moves it into a child and returns the old node, which EndObject restores. If the
 * stream is not well-formed XML, the document stays null and reads find nothing.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

namespace DravoTec.Designer
{
    internal sealed class XmlDocumentPersistor : PersistenceBase, IPersistBase
    {
        private XmlDocument document;
        private XmlNode currentNode;

        public XmlDocumentPersistor(Stream stream, object target, CultureInfo culture) : base(target, culture)
        {
            XmlDocument xml = new XmlDocument();
            // With no XmlResolver, external DTDs and entities that the document references are not
            // fetched.
            xml.XmlResolver = null;
            try
            {
                xml.Load(stream);
                this.currentNode = xml.DocumentElement;
            }
            catch (XmlException)
            {
                // A parse error leaves the document null, so ReadElement returns null; currentNode
                // then stays null too.
                xml = null;
            }
            this.document = xml;
        }

        protected override object ReadElement(string name)
        {
            string path = null;
            XmlNode node = null;
            IEnumerator enumerator = null;
            if (this.document == null)
            {
                return null;
            }
            // When the base reports a current element path, it is prefixed to name before
            // matching.
            path = base.CurrentElementPath();
            if (path != null)
            {
                path = path + name;
            }
            else
            {
                path = name;
            }
            enumerator = this.currentNode.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    node = (XmlNode) enumerator.Current;
                    // Matching ignores case under the base culture and looks only at direct
                    // children; the first match wins.
                    if (string.Compare(path, node.Name, true, base.GetCulture()) != 0)
                    {
                        continue;
                    }
                    return node;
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
            return null;
        }

        protected override string ReadAttribute(string name)
        {
            XmlNode node = this.currentNode;
            // A null name reads the current node's own text.
            if (name != null)
            {
                node = (XmlNode) this.ReadElement(name);
                if (node == null)
                {
                    return null;
                }
            }
            // Surrounding whitespace is removed, so "<WIDTH> 12 </WIDTH>" read by name "WIDTH"
            // yields "12".
            return node == null ? null : node.InnerText.Trim();
        }

        protected override object TransformObject(object item)
        {
            XmlNode previous = this.currentNode;
            this.currentNode = (XmlNode) item;
            return previous;
        }

        protected override void EndObject(object item)
        {
            this.currentNode = (XmlNode) item;
        }

        protected override string GetItemName(object item)
        {
            return ((XmlNode) item).Name;
        }

        protected override string ReadNamedValue(string name)
        {
            XmlAttribute attribute = this.currentNode == null ? null : this.currentNode.Attributes[name];
            if (attribute != null)
            {
                return attribute.Value;
            }
            return null;
        }

        protected override IEnumerable EnumerateChildren()
        {
            // With no current node, an empty array is returned, so callers can enumerate without a
            // null check.
            return this.currentNode == null ? (IEnumerable) new XmlNode[0] : new XmlNodeEnumerator(this.currentNode);
        }

        /// <summary>
        /// XML nodes hold nothing that needs releasing.
        /// </summary>
        protected override void ReleaseItem(object item)
        {
        }
    }
}
