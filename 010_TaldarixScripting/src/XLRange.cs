/*
 * Addresses a rectangular block of an EPPlus worksheet by offsets from its top-left corner, so
 * scripts can write and style cells without tracking absolute positions. The constructor stores
 * the worksheet and the bounds. The cell and formatting methods add StartRow and StartCol to the
 * indices they are given. The ToA1 overloads use ColumnName to build A1-style references, and
 * every public method except the constructors first calls ScriptExecutor.ThrowIfAborted.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Windows;
using Taldarix.Common;
using Taldarix.Scripting.Core;
using Taldarix.Common.Interfaces;

namespace Taldarix.Scripting
{
	public class XLRange
	{
		private static readonly ILogger _logger = LoggerManager.GetLogger();
	   
		public XLRange() { }
		/// <summary>
		/// Out-of-range arguments show one dialog and log one error per bad value, but the values
		/// are still stored and nothing is thrown.
		/// </summary>
		public XLRange( ExcelWorksheet worksheet, int startRow, int startCol, int rows, int cols )
		{
			// Do some validation of the ranges
			if (startRow < 1 || rows < 1 || startCol < 1 || cols < 1)
			{
				StaticDialogBoxManager.ShowMessage("XlRange arg error", "Row or column argument < 1", MessageBoxButton.OK, MessageBoxImage.Hand);
			}

			if (startRow < 1) _logger.Error("Invalid argument: startRow = " + startRow);
			if (startCol < 1)  _logger.Error("Invalid argument: startCol = " + startCol);
			if (rows < 1)      _logger.Error("Invalid argument: rows = " + rows);
			if (cols < 1) _logger.Error("Invalid argument: cols = " + cols);

			Worksheet = worksheet;
			StartRow  = startRow;
			StartCol  = startCol;
			Rows      = rows;
			Columns   = cols;
		}
		public ExcelWorksheet Worksheet { get; private set; }

		// StartRow and StartCol are 1-based indices into the worksheet
		public int StartRow { get; private set; }
		public int StartCol { get; private set; }
		public int Rows    { get; private set; }
		public int Columns { get; private set; }

		public void SetCell(int row, int col, string value)
		{
			ScriptExecutor.ThrowIfAborted();

			// Offsets are zero-based: with StartRow 3 and StartCol 2, SetCell(0, 0, ...) writes
			// worksheet cell (3, 2).
			Worksheet.Cells[StartRow + row, StartCol + col].Value = value;
		}

		public void SetCellInt(int row, int col, int value)
		{
			ScriptExecutor.ThrowIfAborted();

			Worksheet.Cells[StartRow + row, StartCol + col].Value = value;
		}

		public void SetCellDouble(int row, int col, double value)
		{
			ScriptExecutor.ThrowIfAborted();

			Worksheet.Cells[StartRow + row, StartCol + col].Value = value;
		}

		public void FormatCells(int startRow, int startCol, int endRow, int endCol, bool isBold, float fontSize, bool isBorder = false)
		{
			ScriptExecutor.ThrowIfAborted();

			// Both corners are offset the same way, so (0, 0, 1, 2) on a range starting at (3, 2)
			// covers rows 3 to 4 and columns 2 to 4.
			ExcelRange range = Worksheet.Cells[StartRow + startRow,
											   StartCol + startCol,
											   StartRow + endRow,
											   StartCol + endCol];
			range.Style.Font.Bold = isBold;
			range.Style.Font.Size = fontSize;
			if (isBorder)
			{
				// BorderAround outlines only the outer edge of the block, not each cell.
				range.Style.Border.BorderAround(ExcelBorderStyle.Thin);
			}
		}

		public void NumberFormatCells(int startRow, int startCol, int endRow, int endCol,string numberFormat)
		{
			ScriptExecutor.ThrowIfAborted();


			ExcelRange range = Worksheet.Cells[StartRow + startRow,
											   StartCol + startCol,
											   StartRow + endRow,
											   StartCol + endCol];
			range.Style.Numberformat.Format = numberFormat;
		}
		
		public void CenterMergedCells(int startRow, int startCol, int endRow, int endCol, int orientation=0)
		{

			ScriptExecutor.ThrowIfAborted();
		  
			ExcelRange range = Worksheet.Cells[StartRow + startRow,
											   StartCol + startCol,
											   StartRow + endRow,
											   StartCol + endCol];
			range.Merge = true;
			range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
			range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
			range.Style.TextRotation = orientation;
		}


		public string ToA1(Tuple<int, int> rowCol)
		{
			ScriptExecutor.ThrowIfAborted();
			// Unlike the cell methods, ToA1 takes absolute worksheet coordinates, not offsets from
			// StartRow and StartCol.
			string sRow = "";
			if (rowCol.Item1 > 9)
			{
				// Rows above 9 are built from the quotient by 10 and the last digit, so 123 gives
				// "12" + "3".
				sRow = (rowCol.Item1 / 10).ToString();
				sRow += (rowCol.Item1 % 10).ToString();
			}
			else
			{
				sRow = rowCol.Item1.ToString();
			}

			string sCol = ColumnName(rowCol.Item2);
			
			return sCol.ToString() + sRow;
		}

		public static string ToA1(int numRow, int numCol, bool isAbsolute)
		{
			ScriptExecutor.ThrowIfAborted();

			string sRow = "";
			if (numRow > 9)
			{
				sRow = (numRow / 10).ToString();
				sRow += (numRow % 10).ToString();
			}
			else
			{
				sRow = numRow.ToString();
			}

			string sCol = ColumnName(numCol);
			if (isAbsolute)
			{
				// For example, row 5 and column 2 give "$b$5".
				return "$" + sCol.ToString() + "$" + sRow;
			}
			else
			{
				return sCol.ToString() + sRow;
			}
		}

		private static string ColumnName(int col)
		{
			string name = "";
			// Bijective base-26 in lowercase letters: col 28 gives rem 1 ('b'), then col 1 gives
			// rem 0 ('a'), producing "ab". A col of 0 or less yields an empty string.
			while (col > 0)
			{
				int rem = (col - 1) % 26;
				name = Convert.ToChar('a' + rem) + name;
				col = (col - 1) / 26;
			}
			return name;
		}
	}
}
