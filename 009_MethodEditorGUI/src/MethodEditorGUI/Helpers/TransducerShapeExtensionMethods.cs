using Taldarix.Common.Interfaces;

namespace MethodEditorGUI.Helpers
{
    public static class TransducerShapeExtensionMethods
    {
        /// <summary>
        /// What one treatment covers: a line transducer treats a column, a point transducer one position.
        /// </summary>
        public static string GetPositionName(this TransducerShape transducerShape)
        {
            return transducerShape == TransducerShape.Line ? "Column" : "Position";
        }
    }
}
