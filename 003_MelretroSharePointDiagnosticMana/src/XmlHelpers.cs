using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using HtmlAgilityPack;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>
    /// Lookups in the XML the jobs read (SharePoint configuration objects, web part answers,
    /// report definitions) and in HTML pages. The Find* and get* methods look at direct children
    /// only, match element names exactly, and give null (0, false, MinValue) when nothing matches.
    /// Numbers are read in the invariant culture.
    /// </summary>
    public static class XmlHelpers
    {
        public static XmlElement FindChild(XmlElement parent, string name)
        {
            return FindChildWhere(parent, name, e => true);
        }

        /// <summary>Follows the names one level at a time; null when a level is missing.</summary>
        public static XmlElement FindNestedChild(XmlElement parent, string[] path)
        {
            XmlElement current = parent;
            foreach (string name in path)
            {
                if (current == null)
                    return null;
                current = FindChild(current, name);
            }
            return current;
        }

        public static XmlElement FindChildWithNameAndAttribute(XmlElement parent, string name, string attribute, string value)
        {
            return FindChildWhere(parent, name, e => e.GetAttribute(attribute) == value);
        }

        public static XmlElement FindChildWithNameAndAttributeContains(XmlElement parent, string name, string attribute, string part)
        {
            return FindChildWhere(parent, name, e => e.GetAttribute(attribute).Contains(part));
        }

        public static List<XmlElement> FindChildrenWithName(XmlElement parent, string name)
        {
            return FindChildrenWhere(parent, name, e => true);
        }

        public static List<XmlElement> FindChildrenWithNameAndAttributeContains(XmlElement parent, string name, string attribute, string part)
        {
            return FindChildrenWhere(parent, name, e => e.GetAttribute(attribute).Contains(part));
        }

        private static XmlElement FindChildWhere(XmlElement parent, string name, Predicate<XmlElement> match)
        {
            List<XmlElement> found = FindChildrenWhere(parent, name, match);
            return found.Count == 0 ? null : found[0];
        }

        private static List<XmlElement> FindChildrenWhere(XmlElement parent, string name, Predicate<XmlElement> match)
        {
            List<XmlElement> found = new List<XmlElement>();
            if (parent == null)
                return found;
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement e = node as XmlElement;
                if (e != null && e.Name == name && match(e))
                    found.Add(e);
            }
            return found;
        }

        /// <summary>The attribute as an int; 0 when it is missing or empty.</summary>
        public static int getIntAttr(XmlElement element, string attribute)
        {
            string text = element.GetAttribute(attribute);
            return text.Length == 0 ? 0 : int.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>The attribute as a bool ("true"/"false", any case); false when missing.</summary>
        public static bool getBoolAttr(XmlElement element, string attribute)
        {
            string text = element.GetAttribute(attribute);
            return text.Length != 0 && bool.Parse(text);
        }

        /// <summary>The text of the first child with the name, or null when there is none.</summary>
        public static string getChildNodeText(XmlElement parent, string name)
        {
            XmlElement child = FindChild(parent, name);
            return child == null ? null : child.InnerText;
        }

        /// <summary>The text of the first child with the name and attribute value, or null.</summary>
        public static string getChildNodeText(XmlElement parent, string name, string attribute, string value)
        {
            XmlElement child = FindChildWithNameAndAttribute(parent, name, attribute, value);
            return child == null ? null : child.InnerText;
        }

        public static int getChildNodeIntValue(XmlElement parent, string name)
        {
            return ToInt(getChildNodeText(parent, name));
        }

        public static int getChildNodeIntValue(XmlElement parent, string name, string attribute, string value)
        {
            return ToInt(getChildNodeText(parent, name, attribute, value));
        }

        public static float getChildNodeFloatValue(XmlElement parent, string name)
        {
            string text = getChildNodeText(parent, name);
            return String.IsNullOrEmpty(text) ? 0 : float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>The child's date and time (ISO 8601 as XML writes it); MinValue when missing.</summary>
        public static DateTime getChildNodeDateTimeValue(XmlElement parent, string name)
        {
            string text = getChildNodeText(parent, name);
            return String.IsNullOrEmpty(text) ? DateTime.MinValue
                : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        private static int ToInt(string text)
        {
            return String.IsNullOrEmpty(text) ? 0 : int.Parse(text.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>Sets the text of the first child with the name, adding the child if needed.</summary>
        public static void setChildNodeText(XmlElement parent, string name, string text)
        {
            XmlElement child = FindChild(parent, name);
            if (child == null)
                child = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name, parent.NamespaceURI));
            child.InnerText = text;
        }

        public static string getElementText(XmlNode node)
        {
            return node.InnerText;
        }

        public static void setElementText(XmlElement element, string text)
        {
            element.InnerText = text;
        }

        /// <summary>The first element below the node (at any depth) with the tag name.</summary>
        public static HtmlNode findHtmlTag(HtmlNode node, string tag)
        {
            return findHtmlTagWithAttributeContaining(node, tag, null, null);
        }

        /// <summary>
        /// The first element below the node with the tag name whose attribute contains the text
        /// (no attribute test when attribute is null).
        /// </summary>
        public static HtmlNode findHtmlTagWithAttributeContaining(HtmlNode node, string tag, string attribute, string part)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (child.NodeType != HtmlNodeType.Element)
                    continue;
                if (String.Compare(child.Name, tag, StringComparison.OrdinalIgnoreCase) == 0
                    && (attribute == null || child.GetAttributeValue(attribute, "").Contains(part)))
                    return child;
                HtmlNode found = findHtmlTagWithAttributeContaining(child, tag, attribute, part);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The node's own children with the tag name, so the rows of a table and not those of the
        /// tables nested in its cells; a tbody, thead or tfoot in between is looked through.
        /// </summary>
        public static List<HtmlNode> findHtmlChildrenWithName(HtmlNode node, string tag)
        {
            List<HtmlNode> found = new List<HtmlNode>();
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (child.NodeType != HtmlNodeType.Element)
                    continue;
                if (String.Compare(child.Name, tag, StringComparison.OrdinalIgnoreCase) == 0)
                    found.Add(child);
                else if (child.Name == "tbody" || child.Name == "thead" || child.Name == "tfoot")
                    found.AddRange(findHtmlChildrenWithName(child, tag));
            }
            return found;
        }
    }
}
