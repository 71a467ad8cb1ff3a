using System.Xml;

namespace Taldarix.Common
{
    public static class XMLDocSupport
    {
        // return the value of the given node name, or null if not found
        public static string GetNodeValue(XmlDocument xmlDoc, string tagName)
        {
            XmlNode xmlNode;

            XmlNode nodeRoot = xmlDoc.DocumentElement;
            xmlNode = nodeRoot.SelectSingleNode(tagName);

            if (xmlNode != null)
            {
                return xmlNode.InnerText;
            }
            else
            {
                return null;
            }
        }

        // swap the elements with the given names, both elements must be present
        public static void SwapValues(XmlDocument xmlDoc, string first, string second)
        {
            var nodeRoot = xmlDoc.DocumentElement;
            var firstNode = nodeRoot.SelectSingleNode(first);
            var secondNode = nodeRoot.SelectSingleNode(second);

            if (firstNode != null && secondNode != null)
            {
                SwapValues(firstNode, secondNode);
            }
        }

        // assumes each node has no children and one value
        public static void SwapValues(XmlNode first, XmlNode second)
        {
            var temp = second.InnerText;
            second.InnerText = first.InnerText;
            first.InnerText = temp;
        }

        public static void SetNodeAsNill(XmlNode xmlNode)
        {
            // set the xsi:nil attribute
            XmlDocument xmlDoc = xmlNode.OwnerDocument;
            XmlAttribute nilAttr = xmlDoc.CreateAttribute("xsi", "nil", "http://www.w3.org/2001/XMLSchema-instance");
            nilAttr.Value = "true";
            xmlNode.Attributes.SetNamedItem(nilAttr);
            // remove the child nodes
            xmlNode.InnerText = null;
        }

        // Create a node with the given tag name and value 
        public static void AddNode(XmlDocument xmlDoc, string tagName, string value)
        {
            XmlElement element = xmlDoc.CreateElement(tagName);
            element.InnerText = value;
            xmlDoc.DocumentElement.AppendChild(element);
        }

        // Update the node with the given tag name and given value 
        public static void UpdateNode(XmlDocument xmlDoc, string tagName, string value, bool createNode = false)
        {
            XmlNode xmlNode;

            XmlNode nodeRoot = xmlDoc.DocumentElement;
            xmlNode = nodeRoot.SelectSingleNode(tagName);
            if (xmlNode != null)
            {
                if (value == null)
                {
                    SetNodeAsNill(xmlNode);
                }
                else
                {
                    xmlNode.InnerText = value;
                }
            }
            else
            {
                // Missing node
                if (createNode)
                {
                    AddNode(xmlDoc, tagName, value);
                }
            }
        }

        // Remove the node with the given tag name from the document.
        public static void RemoveNode(XmlDocument xmlDoc, string tagName)
        {
            XmlNode xmlNode;

            XmlNode nodeRoot = xmlDoc.DocumentElement;
            xmlNode = nodeRoot.SelectSingleNode(tagName);
            if (xmlNode != null)
            {
                nodeRoot.RemoveChild(xmlNode);
            }
        }
    }
}
