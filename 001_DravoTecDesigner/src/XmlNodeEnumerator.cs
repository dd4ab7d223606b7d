/*
 * Walks the child nodes of one XML node in order and serves as both the enumerable and its
 * enumerator.
 */
using System.Collections;
using System.Xml;

namespace DravoTec.Designer
{
    internal sealed class XmlNodeEnumerator : IEnumerator, IEnumerable
    {
        private XmlNodeList nodes;
        private int position;

        public XmlNodeEnumerator(XmlNode parent)
        {
            // Starts before the first child; the first MoveNext steps to index 0.
            this.position = -1;
            this.nodes = parent.ChildNodes;
        }

        object IEnumerator.Current
        {
            get
            {
                return this.nodes[this.position];
            }
        }

        bool IEnumerator.MoveNext()
        {
            this.position++;
            return this.position < this.nodes.Count;
        }

        void IEnumerator.Reset()
        {
            this.position = -1;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Returns itself, so every enumeration shares one position, and a second pass needs
            // Reset first.
            return this;
        }
    }
}
