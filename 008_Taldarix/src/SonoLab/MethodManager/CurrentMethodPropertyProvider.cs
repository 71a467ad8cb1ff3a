/*
 * Answers float-property lookups by name from whichever method the current method manager holds at
 * the moment of the call.
 */
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    public class CurrentMethodPropertyProvider : IMethodPropertyProvider
    {
        private ICurrentMethodManager _currentMethodManager;
        public CurrentMethodPropertyProvider(ICurrentMethodManager currentMethodManager)
        {
            _currentMethodManager = currentMethodManager;
        }

        /// <summary>
        /// Returns null when no method is loaded, and does so before checking the name. An
        /// unsupported name therefore throws SonoLabException only while a method is present, and
        /// "Method.TempSetpoint" is the only recognised name.
        /// </summary>
        public float? GetFloatValue(string propertyName)
        {
            IMethod method = _currentMethodManager.CurrentMethod;
            if (method == null)
                return null;
            switch(propertyName)
            {
                case "Method.TempSetpoint":
                    return method.TempSetpoint;
                default:
                    throw new SonoLabException("Unsupported property: " + propertyName);
            }
        }
    }
}
