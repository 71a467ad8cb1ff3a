/*
 * Converts column positions through their enum names. The column number is the text after the
 * first character, so a name such as A3 gives 3.
 */
using Taldarix.Common.Interfaces;
using System;

namespace Taldarix.Common.Interfaces
{
    public static class HolderColumnPositionExtensionMethods
    {
        public static int GetColumnNumber(this HolderColumnPosition position)
        {
            return Int32.Parse(position.ToString().Substring(1));
        }

        public static HolderPosition ToHolderPosition(this HolderColumnPosition columnPosition)
        {
            // Throws if HolderPosition has no member with the same name.
            return (HolderPosition)Enum.Parse(typeof(HolderPosition), columnPosition.ToString());
        }
    }
}
