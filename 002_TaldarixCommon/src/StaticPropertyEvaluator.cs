using System;
using System.Linq;

namespace Taldarix.Common
{
    //--------------------------------------------------------------------
    // Encapsulates an engine that can evaluate a string that is either a
    // numeric literal, or a reference to a static property value, to
    // the value represented by that expression.
    //--------------------------------------------------------------------
    public static class StaticPropertyEvaluator
    {
        //--------------------------------------------------------------------
        // Evaluate double.
        //--------------------------------------------------------------------
        public static double EvaluateDouble(string text)
        {
            double value;
            if (IsNumericLiteral(text))
            {
                value = double.Parse(text);
            }
            else
            {
                // try to parse the static property expression ~n
                value = (double)GetStaticPropertyValue(text);
            }

            return value;
        }

        //--------------------------------------------------------------------
        // Evaluate integer.
        //--------------------------------------------------------------------
        public static int EvaluateInteger(string text)
        {
            int value;
            if (IsNumericLiteral(text))
            {
                value = int.Parse(text);
            }
            else
            {
                // try to parse the static property expression ~n
                value = (int)GetStaticPropertyValue(text);
            }

            return value;
        }

        //--------------------------------------------------------------------
        // Get static property value. Parses the string to fully qualify the
        // class whose name is described in the string, then resolves the
        // name to a static property value.
        //--------------------------------------------------------------------
        private static object GetStaticPropertyValue(string text)
        {
            // parse for the full class description ~n
            var lastDot = text.LastIndexOf('.');
            var type = text.Substring(0, lastDot);

            // the property name follows the last dot ~n
            var propertyName = text.Substring(lastDot + 1);

            // Get the type; a name that is not assembly-qualified is looked up in every loaded assembly. ~n
            Type theType = Type.GetType(type) ?? AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(type)).FirstOrDefault(t => t != null);

            // use the type to look up the property's value. Property is declared static so no instance is needed ~n
            var prop = theType.GetProperty(propertyName);
            return prop.GetValue(null);
        }

        //--------------------------------------------------------------------
        // Determines if the string is a numeric literal by checking the
        // first character to determine if it is a numeric digit character or
        // a minus sign. Numeric literals can contain other stuff, but we
        // don't care, this is just a quick-check function. ~n
        //--------------------------------------------------------------------
        private static bool IsNumericLiteral(string text)
        {
            return char.IsDigit(text[0]) || text[0] == '-';
        }
    }
}
