/*
 * Holds one rejected parameter as a property name, a tag name and its value. All three are set
 * once by the constructor and are read-only from outside.
 */
namespace Taldarix.SonoLab.MethodManager
{
    public class BadParameter
    {
        public string PropertyName { get; private set; }
        public string TagName { get; private set; }
        public object Value { get; private set; }
        public BadParameter(string propertyName, string tagName, object value)
        {
            PropertyName = propertyName;
            TagName = tagName;
            Value = value;
        }
    }
}
