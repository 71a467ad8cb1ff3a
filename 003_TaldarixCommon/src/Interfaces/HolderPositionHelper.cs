/*
 * Builds and parses holder positions through their enum names, which pair a row letter with a
 * column number, such as C4 for row 3, column 4. The builders that take numbers turn the row
 * number into a letter with RowNumberToLetter, then parse the name they compose, so a combination
 * with no matching member throws. The range helpers are built on these builders. The class has no
 * fields and keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.Common.Interfaces
{
    public static class HolderPositionHelper
    {
        public static HolderPosition StringToHolderPosition(string strPosition)
        {
            HolderPosition holderPosition = HolderPosition.None;
            // Any parse failure, including a null string, is rethrown as an ArgumentException that
            // carries the input text.
            try
            {
                holderPosition = (HolderPosition)Enum.Parse(typeof(HolderPosition), strPosition);
            }
            catch
            {
                throw new ArgumentException("Invalid holder position string: " + strPosition);
            }
            return holderPosition;
        }

        // Given a string like "C4", converts it to the holder position
        public static bool TryParseHolderPosition(string positionString, out HolderPosition holderPosition)
        {
            holderPosition = HolderPosition.None;
            // The check that the input starts with a letter followed by a digit rejects input
            // Enum.TryParse would accept, such as a bare number like "5" or the names "None" and
            // "All". Only row-and-column names reach the parse.
            if (string.IsNullOrEmpty(positionString) || positionString.Length < 2 || !Char.IsLetter(positionString[0]) || !Char.IsDigit(positionString[1]))
            {
                return false;
            }

            // This Enum.TryParse overload is case-sensitive, so "c4" fails.
            return Enum.TryParse<HolderPosition>(positionString, out holderPosition);
        }

        public static HolderPosition ColumnNumberToHolderPosition(int columnNumber)
        {
            if (columnNumber <= 0)
                throw new ArgumentOutOfRangeException("columnNumber");

            // The result is always in row A, so column 5 becomes A5. A column beyond the enum's
            // members throws from Enum.Parse.
            return (HolderPosition)Enum.Parse(typeof(HolderPosition), string.Format("A{0}", columnNumber));
        }


        public static HolderPosition ColumnAndRowNumbersToHolderPosition(int columnNumber, int rowNumber)
        {
            if (columnNumber <= 0)
                throw new ArgumentOutOfRangeException("columnNumber");

            if (rowNumber <= 0)
                throw new ArgumentOutOfRangeException("rowNumber");

            // Row 3 becomes 'C', so column 4, row 3 parses the name "C4".
            char rowLetter = HolderPositionHelper.RowNumberToLetter(rowNumber);

            return (HolderPosition)Enum.Parse(typeof(HolderPosition), string.Format("{0}{1}", rowLetter, columnNumber));
        }

        public static List<HolderPosition> CalcPositionsInRange(int startColumnNumber, int endColumnNumber, int numberOfRows)
        {
            var holderPositions = new List<HolderPosition>();

            int minColumn = Math.Min(startColumnNumber, endColumnNumber);
            int maxColumn = Math.Max(startColumnNumber, endColumnNumber);

            // Positions are added column by column. With columns 3 and 1 in either order and two
            // rows, the list is A1, B1, A2, B2, A3, B3. A numberOfRows of zero or less adds
            // nothing for any column.
            for (int iColumn = minColumn; iColumn <= maxColumn; iColumn++)
            {
                for (int iRow = 1; iRow <= numberOfRows; iRow++)
                {
                    holderPositions.Add(HolderPositionHelper.ColumnAndRowNumbersToHolderPosition(iColumn, iRow));
                }
            }

            return holderPositions;
        }

        /// <summary>
        /// Return a list of column positions starting with startColumn and ending with endColumn, inclusive.
        /// </summary>
        public static IEnumerable<HolderPosition> GetColumnRange(HolderPosition startColumn, HolderPosition endColumn)
        {
            // Returns null, not an empty sequence, when either end is None, so callers need a null
            // check.
            if (startColumn == HolderPosition.None || endColumn == HolderPosition.None)
                return null;

            // Only the column digits are used and the row letters are ignored, so C2 and A4 give
            // columns 2 to 4.
            int startColumnNumber = startColumn.GetColumnNumber();
            int endColumnNumber = endColumn.GetColumnNumber();

            // Check for improper ordering
            if (startColumnNumber > endColumnNumber)
            {
                int temp = startColumnNumber;
                startColumnNumber = endColumnNumber;
                endColumnNumber = temp;
            }

            // The sequence is built lazily, so a column that cannot be parsed throws only when the
            // sequence is enumerated. Each result is in row A.
            return
                Enumerable.Range(startColumnNumber, endColumnNumber - startColumnNumber + 1)
                .Select(columnNumber => HolderPositionHelper.ColumnNumberToHolderPosition(columnNumber));
        }

        public static List<HolderPosition> Subtract(List<HolderPosition> xPositionList, List<HolderPosition> yPositionList)
        {
            // Keeps the order and duplicates of x and drops any entry found in y. Contains scans y
            // once for each entry of x.
            return xPositionList.Where(xPosition => !yPositionList.Contains(xPosition)).ToList<HolderPosition>();
        }


        /// <summary>
        /// Both conversions count from 'A', so 'C' gives 3 and 3 gives 'C'. Neither checks its
        /// range.
        /// </summary>
        public static int RowLetterToNumber(char rowLetter) => rowLetter - 'A' + 1;
        public static char RowNumberToLetter(int rowNumber) => ((char)('A' + rowNumber - 1));
    }

}
