using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace Taldarix.Common
{
    public static class XDocSupport
    {
        public static void AddElement(XElement xElement, string tagName, string value)
        {
            XElement el = new XElement(tagName, value);
            xElement.Add(el);
        }

        // Get the value at the given tag name.  If the Name is not found returns the DefaultValue
        public static string GetElementValue(XDocument xDocument, string tagName, string defaultValue)
        {
            string value = null;
            try
            {
                value = GetElementValue(xDocument, tagName, true);
            }
            catch (Exception)
            {
                value = defaultValue;
            }
            return value;
        }

        // Get the value at the given tag name.  ThrowIfMissing controls the behaviour if the Name is not found
        public static string GetElementValue(XDocument xDocument, string tagName, bool throwIfMissing = true)
        {
            string value = null;
            var el = xDocument.Descendants(tagName).FirstOrDefault();
            if (el != null)
            {
                value = el.Value;
            }
            else if (throwIfMissing)
            {
                throw new Exception($"No element with name of {tagName} was found");
            }
            return value;
        }

        public static string GetElementValue(XElement xElement, string tagName, bool throwIfMissing = true)
        {
            string value = null;
            var el = xElement.Descendants(tagName).FirstOrDefault();
            if (el != null)
            {
                value = el.Value;
            }
            else if (throwIfMissing)
            {
                throw new Exception($"No element with name of {tagName} was found");
            }
            return value;
        }

        // Get the value of the element at the given tag name
        // If the Name is not found returns the DefaultValue
        public static string GetAttributeLocalValue(XElement xElement, string tagName, string defaultValue)
        {
            string value = null;
            try
            {
                value = GetAttributeLocalValue(xElement, tagName, true);
            }
            catch (Exception)
            {
                Trace.WriteLine($"cant find attribute {tagName}, returning default value of {defaultValue}");
                value = defaultValue;
            }
            return value;
        }

        // Get the local value of the attribute at the given tag name
        // ThrowIfMissing controls the behaviour if the Name is not found
        public static string GetAttributeLocalValue(this XElement xElement, string tagName, bool throwIfMissing = true)
        {
            string value = null;
            var el = xElement.Attributes().Where(attr => attr.Name.LocalName == tagName).FirstOrDefault();
            if (el != null)
            {
                value = el.Value;
            }
            else if (throwIfMissing)
            {
                throw new Exception($"No element with name of {tagName} was found");
            }
            return value;
        }

        // Set the local value of the attribute at the given tag name using the LocalName
        // (the name without a namespace)
        // ThrowIfMissing controls the behaviour if the Name is not found
        public static void SetAttributeLocalValue(XElement xElement, string tagName, string value, bool throwIfMissing = true)
        {
            var el = xElement.Attributes().Where(attr => attr.Name.LocalName == tagName).FirstOrDefault();
            if (el != null)
            {
                el.Value = value;
            }
            else if (throwIfMissing)
            {
                throw new Exception($"No element with name of {tagName} was found");
            }
        }

        // Copies the first match of the given element tag name from the source to the given target XElement
        public static void CopyElement(XElement source, XElement target, string tagName, bool throwIfMissing = true)
        {
            var el = source.Descendants(tagName).FirstOrDefault();

            if (el != null)
            {
                // copy
                target.Add(el);
            }
            else if (throwIfMissing)
            {
                throw new Exception($"No element with name of {tagName} was found");
            }
        }

        public static void SwapValues(XElement element, string first, string second)
        {
            XElement firstElement = element.Elements(first).FirstOrDefault();
            XElement secondElement = element.Elements(second).FirstOrDefault();

            if (firstElement != null && secondElement != null)
            {
                SwapValues(firstElement, secondElement);
            }
        }

        // assumes each XElement has no children and one value
        public static void SwapValues(XElement first, XElement second)
        {
            var temp = second.Value;
            second.Value = first.Value;
            first.Value = temp;
        }
    }
}
