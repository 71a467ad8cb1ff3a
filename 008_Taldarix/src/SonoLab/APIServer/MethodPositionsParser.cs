/*
 * Turns a typed list of plate positions into the holder positions for the current method. A column
 * is a number, a row is one letter, a well is a name such as B7, a range joins two columns or two
 * rows with a dash, and tokens are separated by commas or semicolons. TryParseMethodPositions runs
 * the steps in order: normalize, check the syntax, parse into Position objects, validate them
 * against the transducer shape and the method's expanded positions, expand them into wells on a
 * Plate, then check them against the method's positions again. The global transducer shape changes
 * both validation and expansion. SonoLabInvalidPositionException thrown deep inside is caught at
 * the top and becomes HolderPositionParse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.SonoLab.APIServer
{
    public static class MethodPositionsParser
    {
        /// <summary>
        /// Base type for one parsed token. By default a token is valid and is not a column; ranges
        /// and columns override this. Every CompareTo returns 0 when the other object is a
        /// different type.
        /// </summary>
        public abstract class Position : IComparable
        {
            public abstract int CompareTo(object that);
            public virtual bool IsValid() => true;
            public virtual bool HasColumnPosition() => false;
        }

        public class WellPosition : Position
        {
            public HolderPosition HolderPosition { get; set; }
            public override int CompareTo(object that)
            {
                var thatWell = that as WellPosition;
                if (thatWell == null)
                    return 0;

                // Order follows the underlying values of the HolderPosition enum.
                return HolderPosition < thatWell.HolderPosition ? -1 : 1;
            }
        }

        public abstract class LinearPosition : Position
        {
        }

        public class RowPosition : LinearPosition
        {
            public int RowNumber { get; set; }
            public override int CompareTo(object that)
            {
                var thatRow = that as RowPosition;
                if (thatRow == null)
                    return 0;

                return RowNumber < thatRow.RowNumber ? -1 : 1;
            }
        }

        public class ColumnPosition : LinearPosition
        {
            public int ColumnNumber { get; set; }
            public override bool HasColumnPosition() => true;
            public override int CompareTo(object that)
            {
                var thatColumn = that as ColumnPosition;
                if (thatColumn == null)
                    return 0;

                return ColumnNumber < thatColumn.ColumnNumber ? -1 : 1;
            }
        }

        public class PositionRange : Position
        {
            public LinearPosition StartPosition { get; set; }
            public LinearPosition EndPosition { get; set; }
            /// <summary>
            /// A range is valid only when both ends are the same kind and the end is not below the
            /// start. For example, 3-5 is valid, while a range whose ends are a column and a row is
            /// not. ParseString already swaps reversed ends, so for its output this mostly checks
            /// that the kinds match.
            /// </summary>
            public override bool IsValid()
            {
                if (StartPosition is RowPosition startRow)
                {
                    if (EndPosition is RowPosition endRow)
                        return endRow.RowNumber >= startRow.RowNumber;
                    else
                        return false;
                }

                if (StartPosition is ColumnPosition startColumn)
                {
                    if (EndPosition is ColumnPosition endColumn)
                        return endColumn.ColumnNumber >= startColumn.ColumnNumber;
                    else
                        return false;
                }

                return false;
            }
            /// <summary>
            /// Under a Point transducer, ValidatePositions accepts a range only when both of its
            /// ends are columns.
            /// </summary>
            public override bool HasColumnPosition() =>
                StartPosition.HasColumnPosition() && EndPosition.HasColumnPosition();

            public override int CompareTo(object that)
            {
                var thatRange = that as PositionRange;
                if (thatRange == null)
                    return 0;

                // Compares this range's end with the other range's start, so a negative result
                // means this range lies wholly before the other one.
                return EndPosition.CompareTo(thatRange.StartPosition);
            }
        }

        public static StatusCode CheckForIllegalSyntax(string positionsString)
        {
            // Trimming first means leading or trailing spaces do not trip the comma and dash
            // checks below.
            positionsString = positionsString.Trim();

            // Empty positions string it not an error
            if (string.IsNullOrEmpty(positionsString))
                return StatusCode.Ok;

            // Return error if there are not-allowed characters in the positions string.
            bool hasIllegalCharacters = positionsString.Any(c =>
                !char.IsLetterOrDigit(c) && c != ',' && c != '-' && c != ' ');
            if (hasIllegalCharacters)
                return StatusCode.InvalidPositionSyntax;

            // Check for commas and dashes before/after position numbers
            if (positionsString.StartsWith(",") ||
                positionsString.StartsWith("-") ||
                positionsString.EndsWith(",") ||
                positionsString.EndsWith("-"))
            {
                return StatusCode.InvalidPositionSyntax;
            }

            return StatusCode.Ok;
        }

        public static StatusCode TryParseMethodPositions(string positionsString, IMethod method, out List<HolderPosition> holderPositions)
        {
            // The caller always receives a non-null list. It stays empty unless every check below
            // passes.
            holderPositions = new List<HolderPosition>();

            try
            {
                // A blank string means no positions were given, which is a success with an empty
                // list.
                if (string.IsNullOrWhiteSpace(positionsString))
                    return StatusCode.Ok;

                bool hasScanSteps = method != null && method.HasScanSteps();
                // Syntax and validation failures are reported with this shape-dependent code, not
                // with InvalidPositionSyntax.
                StatusCode failureStatusCode = GetFailureStatusCode(hasScanSteps);

                // Upper-casing lets lowercase rows and wells such as "b" or "c4" parse, and
                // semicolons become ordinary separators.
                positionsString = positionsString.Replace(';', ',').ToUpper();

                StatusCode statusCode = CheckForIllegalSyntax(positionsString);
                if (statusCode != StatusCode.Ok)
                    return failureStatusCode;

                // Without a method only the syntax can be checked, so the result is Ok with an
                // empty list.
                if (method == null)
                    return StatusCode.Ok;

                // ParseString returns null for any malformed token, and ValidatePositions then
                // returns false. ValidatePositions can also throw SonoLabInvalidPositionException,
                // which the catch below handles.
                List<Position> positions = ParseString(positionsString);
                if (!ValidatePositions(positions, hasScanSteps, method))
                    return failureStatusCode;

                // For a holder that is not a Plate, nothing is expanded and the list stays empty.
                if (!(method.Holder is Plate plate))
                    return StatusCode.Ok;

                List<HolderPosition> parsedHolderPositions = ConvertToHolderPositions(positions, plate);

                // Verify that each position is contained in the methods
                // possible positions or in its scan positions.
                List<HolderPosition> methodHolderPositions = method.GetExpandedPositions().ToList();
                var matchingPositions = methodHolderPositions
                    .Where((position => parsedHolderPositions.Contains(position))).ToList();
                // At least one expanded position must belong to the method, and every explicitly
                // named well must belong to it. Rows, columns and ranges only need to overlap the
                // method's positions.
                if (matchingPositions.Count == 0 || positions.OfType<WellPosition>().Any(well => !methodHolderPositions.Contains(well.HolderPosition)))
                    return StatusCode.HolderPositionInMethod;

                holderPositions = parsedHolderPositions;

                return StatusCode.Ok;
            }
            catch (SonoLabInvalidPositionException)
            {
                // Exceptions from bounds validation or from expanding rows and columns end up
                // here.
                return StatusCode.HolderPositionParse;
            }
        }

        /// <returns>Returns false if any position was found to be invalid or if a position is not allowed for the transducer type.</returns>
        private static bool ValidatePositions(List<Position> positions, bool hasScanSteps, IMethod method)
        {
            // Returns false when ParseString rejected a token. A false result makes the caller
            // return the shape-dependent failure code, while out-of-bounds positions on a plate
            // throw instead.
            if (positions == null)
                return false;

            if (positions.Any(position => !position.IsValid()))
                return false;

            // A Point transducer addresses columns only, so every token must be a column or a
            // column range. With scan steps, exactly one token is allowed.
            if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Point)
            {
                if (positions.Any(position => !position.HasColumnPosition()))
                    return false;

                if (hasScanSteps && positions.Count != 1)
                    return false;
            }

            var plate = method.Holder as Plate;
            // Bounds against the plate and the method can only be checked for a Plate holder.
            if (plate == null)
                return true;

            var methodHolderPositions = method.GetExpandedPositions().ToList();
            // These bounds come from the method's expanded positions. LINQ Min and Max throw
            // InvalidOperationException on an empty sequence.
            int minColumnPosition = methodHolderPositions.Min(holderPosition => holderPosition.GetColumnNumber());
            int maxColumnPosition = methodHolderPositions.Max(holderPosition => holderPosition.GetColumnNumber());
            int minRowPosition = methodHolderPositions.Min(holderPosition => holderPosition.GetRowNumber());
            int maxRowPosition = methodHolderPositions.Max(holderPosition => holderPosition.GetRowNumber());

            foreach (Position position in positions)
            {
                // A single column must exist on the plate. When "A" plus the number names a
                // HolderPosition, that row-A well must also be among the method's positions. For
                // example, "3" is checked through A3.
                if (position is ColumnPosition columnPosition)
                {
                    if (!plate.IsValidColumnNumber(columnPosition.ColumnNumber))
                        throw new SonoLabInvalidPositionException();
                    if (Enum.TryParse($"A{columnPosition.ColumnNumber}", out HolderPosition holderPosition))
                    {
                        if (!methodHolderPositions.Contains(holderPosition))
                        {
                            throw new SonoLabInvalidPositionException();
                        }
                    }
                }
                else if (position is RowPosition rowPosition)
                {
                    if (!plate.IsValidRowNumber(rowPosition.RowNumber))
                        throw new SonoLabInvalidPositionException();
                    // A single row passes when at least one method position lies in that row.
                    if (!methodHolderPositions.Any(methodPosition => methodPosition.GetRowNumber() == rowPosition.RowNumber))
                    {
                        throw new SonoLabInvalidPositionException();
                    }
                }
                else if (position is PositionRange range
                    && range.StartPosition is ColumnPosition startColumn
                    && range.EndPosition is ColumnPosition endColumn)
                {
                    if (!plate.IsValidColumnNumber(startColumn.ColumnNumber) ||
                        !plate.IsValidColumnNumber(endColumn.ColumnNumber))
                    {
                        throw new SonoLabInvalidPositionException();
                    }

                    // A column range must fit within the method's lowest and highest columns. For
                    // example, with method columns 2 to 6, "1-4" is rejected.
                    if (startColumn.ColumnNumber < minColumnPosition ||
                        endColumn.ColumnNumber > maxColumnPosition)
                    {
                        throw new SonoLabInvalidPositionException();
                    }
                }
                else if (position is PositionRange range2
                         && range2.StartPosition is RowPosition startRow
                         && range2.EndPosition is RowPosition endRow)
                {
                    if (!plate.IsValidRowNumber(startRow.RowNumber) ||
                        !plate.IsValidRowNumber(endRow.RowNumber))
                    {
                        throw new SonoLabInvalidPositionException();
                    }

                    // Row ranges use the same rule with the method's lowest and highest row
                    // numbers. Single wells are not checked in this loop; TryParseMethodPositions
                    // checks them afterwards.
                    if (startRow.RowNumber < minRowPosition ||
                        endRow.RowNumber > maxRowPosition)
                    {
                        throw new SonoLabInvalidPositionException();
                    }
                }
            }

            return true;
        }

        private static StatusCode GetFailureStatusCode(bool hasScanSteps)
        {
            // A Point transducer gets a more specific message, depending on whether the method has
            // scan steps.
            if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Point)
            {
                if (hasScanSteps)
                    return StatusCode.HolderPositionRegionSupported;
                else
                    return StatusCode.HolderPositionSingleValue;
            }
            else
                return StatusCode.HolderPositionInvalid; // Note: Generic message for SAFe and non-SAFe.
        }

        /// <summary>
        /// Splits on commas and turns each token into either a range or a single position. One bad
        /// token makes the whole result null. For example, an empty token from ",,", "A-C-E" or
        /// "1-A" all give null.
        /// </summary>
        private static List<Position> ParseString(string positionsString)
        {
            var positions = new List<Position>();

            // Split by commas
            string[] stringArray = positionsString.Split(',');
            foreach (string token in stringArray)
            {
                string tokenTrimmed = token.Trim();

                if (tokenTrimmed.Contains("-"))
                {
                    // Splt into two positions by dash
                    string[] rangeValues = tokenTrimmed.Split('-');
                    if (rangeValues.Length != 2)
                        return null;

                    Position pos1 = ParsePosition(rangeValues[0].Trim());
                    // Only numbers and single letters are LinearPositions, so a well-to-well range
                    // such as "A1-B2" gives null.
                    if (!(pos1 is LinearPosition linearPos1))
                        return null;

                    Position pos2 = ParsePosition(rangeValues[1].Trim());
                    if (!(pos2 is LinearPosition linearPos2))
                        return null;

                    // Verify both positions are of the same type
                    if (linearPos1.GetType() != linearPos2.GetType())
                        return null;

                    // If linearPosition1 is larger than linearPosition2 then swap
                    SystemHelpers.SwapValuesIf(linearPos1.CompareTo(linearPos2) > 0, ref linearPos1, ref linearPos2);

                    var range = new PositionRange
                    {
                        StartPosition = linearPos1,
                        EndPosition = linearPos2
                    };
                    positions.Add(range);
                }
                else
                {
                    Position singlePosition = ParsePosition(tokenTrimmed);
                    if (singlePosition == null)
                        return null;

                    positions.Add(singlePosition);
                }
            }

            return positions;
        }

        private static Position ParsePosition(string positionString)
        {
            // The order of these checks matters. A lone letter such as "A" is read as a row before
            // any well name is tried, and a number is always a column.
            if (int.TryParse(positionString, out int numberParsed))
            {
                // Single number
                return new ColumnPosition { ColumnNumber = numberParsed };
            }
            else if (positionString.Length == 1 && char.IsLetter(positionString[0]))
            {
                // Single letter
                return new RowPosition { RowNumber = HolderPositionHelper.RowLetterToNumber(positionString[0]) };
            }
            else if (HolderPositionHelper.TryParseHolderPosition(positionString, out HolderPosition holderPosition))
            {
                return new WellPosition { HolderPosition = holderPosition };
            }

            return null;
        }

        /// <summary>
        /// The HashSet drops duplicates when tokens overlap. For example, "A, A1" yields A1 only
        /// once.
        /// </summary>
        private static List<HolderPosition> ConvertToHolderPositions(List<Position> positions, Plate plate)
        {
            // Rows and columns are expanded over the plate's effective dimensions.
            int numberOfColumns = plate.EffectiveNumberOfColumns;
            int numberOfRows = plate.EffectiveNumberOfRows;
            var holderPositions = new HashSet<HolderPosition>();
            foreach (var position in positions)
            {
                switch (position)
                {
                    case WellPosition wellPosition:
                        holderPositions.Add(wellPosition.HolderPosition);
                        break;
                    case ColumnPosition columnPosition:
                        AddColumnPosition(columnPosition.ColumnNumber, numberOfRows, holderPositions);
                        break;
                    case RowPosition rowPosition:
                        AddRowPosition(rowPosition.RowNumber, numberOfColumns, holderPositions);
                        break;
                    case PositionRange positionRange:
                        AddPositionRange(positionRange, numberOfColumns, numberOfRows, holderPositions);
                        break;
                }
            }

            return holderPositions.ToList();
        }

        /// <summary>
        /// Under a Line transducer a column expands to every row in it. Under a Point transducer it
        /// maps to a single position taken from the column number alone. Any other shape adds
        /// nothing. Any failure in the conversion helpers is rewrapped so the caller reports
        /// HolderPositionParse.
        /// </summary>
        private static void AddColumnPosition(int columnNumber, int numberOfRows,
            HashSet<HolderPosition> holderPositions)
        {
            try
            {
                if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Line)
                {
                    for (int rowNumber = 1; rowNumber <= numberOfRows; rowNumber++)
                    {
                        holderPositions.Add(HolderPositionHelper.ColumnAndRowNumbersToHolderPosition(columnNumber, rowNumber));
                    }
                }
                else if (InstrumentConfiguration.Instrument_TransducerShape == TransducerShape.Point)
                {
                    holderPositions.Add(HolderPositionHelper.ColumnNumberToHolderPosition(columnNumber));
                }
            }
            catch (Exception ex)
            {
                throw new SonoLabInvalidPositionException(ex);
            }
        }

        /// <summary>
        /// Adds the row's well in every column from 1 to numberOfColumns. For example, row 2 on a
        /// 12-column plate adds 12 wells.
        /// </summary>
        private static void AddRowPosition(int rowNumber, int numberOfColumns,
            HashSet<HolderPosition> holderPositions)
        {
            try
            {
                for (int columnNumber = 1; columnNumber <= numberOfColumns; columnNumber++)
                {
                    holderPositions.Add(HolderPositionHelper.ColumnAndRowNumbersToHolderPosition(columnNumber, rowNumber));
                }
            }
            catch (Exception ex)
            {
                throw new SonoLabInvalidPositionException(ex);
            }
        }

        private static void AddPositionRange(PositionRange positionRange, int numberOfColumns, int numberOfRows,
            HashSet<HolderPosition> holderPositions)
        {
            if (positionRange.StartPosition is ColumnPosition startColumn &&
                positionRange.EndPosition is ColumnPosition endColumn)
            {
                // Both ends are inclusive. For example, the range 3 to 5 adds columns 3, 4 and 5,
                // each expanded by AddColumnPosition.
                for (int columnNumber = startColumn.ColumnNumber; columnNumber <= endColumn.ColumnNumber; columnNumber++)
                {
                    AddColumnPosition(columnNumber, numberOfRows, holderPositions);
                }
            }
            else if (positionRange.StartPosition is RowPosition startRow &&
                positionRange.EndPosition is RowPosition endRow)
            {
                for (int rowNumber = startRow.RowNumber; rowNumber <= endRow.RowNumber; rowNumber++)
                {
                    AddRowPosition(rowNumber, numberOfColumns, holderPositions);
                }
            }
            else
            {
                // A range with mixed ends is normally rejected earlier by IsValid. Here it raises
                // SonoLabInvalidStateException.
                throw new SonoLabInvalidStateException();
            }
        }
    }
}
