using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.Common.Interfaces
{
    public static class HolderPositionExtensionMethods
    {
        public static int GetColumnNumber(this HolderPosition holderPosition)
        {

            if (holderPosition == HolderPosition.None)
                throw new ArgumentException("Can't get column number of 'None'");

            return Int32.Parse(holderPosition.ToString().Substring(1));
        }

        public static int GetColumnIndex(this HolderPosition holderPosition)
        {

            if (holderPosition == HolderPosition.None)
                throw new ArgumentException("Can't get column index of 'None'");

            return holderPosition.GetColumnNumber() - 1;
        }

        public static string GetRowLetter(this HolderPosition holderPosition)
        {

            if (holderPosition == HolderPosition.None)
                throw new ArgumentException("Can't get row letter of 'None'");

            return holderPosition.ToString().Substring(0, 1);
        }

        public static int GetRowNumber(this HolderPosition holderPosition)
        {

            if (holderPosition == HolderPosition.None)
                throw new ArgumentException("Can't get row number of 'None'");

            char rowLetter = holderPosition.ToString()[0];
            return HolderPositionHelper.RowLetterToNumber(rowLetter);
        }

        public static int GetRowIndex(this HolderPosition holderPosition)
        {

            if (holderPosition == HolderPosition.None)
                throw new ArgumentException("Can't get row index of 'None'");

            return holderPosition.GetRowNumber() - 1;
        }

        public static HolderColumnPosition ToHolderColumnPosition(this HolderPosition holderPosition) => (HolderColumnPosition)Enum.Parse(typeof(HolderColumnPosition), holderPosition.ToString());

        /// <summary>
        /// Returns None if holderPosition (column and row numbers) is not within plate size (column and row numbers)
        /// Otherwise returns holderPosition.  
        /// </summary>
        /// <param name="holderPosition">Position with column and row</param>
        /// <param name="numberOfColumns">Column size</param>
        /// <param name="numberOfRows">Row size</param>
        /// <returns>holderPosition if in size, otherwise None</returns>
        public static HolderPosition NoneIfNotInPlateSize(this HolderPosition holderPosition, int numberOfColumns, int numberOfRows)
        {
            if (holderPosition == HolderPosition.None)
                return HolderPosition.None;

            int columnNumber = holderPosition.GetColumnNumber();
            int rowNumber = holderPosition.GetRowNumber();

            if (columnNumber > numberOfColumns || rowNumber > numberOfRows)
                return HolderPosition.None;

            return holderPosition;
        }

        /// <summary>
        /// Returns trimmed holderPosition if it's row and/or column exceeds the plate size
        /// Otherwise returns holderPosition.
        /// </summary>
        /// <param name="holderPosition">Position with column and row</param>
        /// <param name="numberOfColumns">Column size</param>
        /// <param name="numberOfRows">Row size</param>
        /// <returns>holderPosition if in size, otherwise the trimmed holderPosition</returns>
        public static HolderPosition TrimToPlateSize(this HolderPosition holderPosition, int numberOfColumns, int numberOfRows)
        {
            if (holderPosition == HolderPosition.None)
                return HolderPosition.None;

            int columnNumber = holderPosition.GetColumnNumber();
            int rowNumber = holderPosition.GetRowNumber();

            if (columnNumber > numberOfColumns || rowNumber > numberOfRows)
                return HolderPositionHelper.ColumnAndRowNumbersToHolderPosition(Math.Min(columnNumber, numberOfColumns), Math.Min(rowNumber, numberOfRows));

            return holderPosition;
        }

        /// <summary>
        /// Expand row number of in a column to a list.  For example, if the columnPosition is A1 and numberOfRow is
        /// 3, then we get [A1, B1, C1] for the result.
        /// </summary>
        /// <param name="columnPosition">HolderPosition A1, B2 etc</param>
        /// <param name="numberOfRows">Row size</param>
        /// <returns>List of all positions in a column</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static IEnumerable<HolderPosition> ExpandRows(this HolderPosition columnPosition, int numberOfRows)
        {
            int columnNumber = columnPosition.GetColumnNumber();

            return Enumerable.Range(1, numberOfRows)
                .Select(rowNumber => HolderPositionHelper.ColumnAndRowNumbersToHolderPosition(columnNumber, rowNumber));
        }

        /// <summary>
        /// Returns true if this holder position is a valid, singular position (i.e. the position is not All or None).
        /// Returns false if this holder position cannot be interpretted as an individually-addressable holder position.
        /// </summary>
        public static bool IsSinglePosition(this HolderPosition position)
        {
            return position != HolderPosition.None && position != HolderPosition.All;
        }
    }
}
