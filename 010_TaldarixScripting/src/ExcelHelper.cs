/*
 * Builds an Excel workbook in memory through EPPlus for scripts and writes it to disk.
 * AddWorksheet creates a sheet, records it for Save and makes it the current sheet. Every cell
 * setter and GetCell act on that current sheet, so AddWorksheet must be called before any of them.
 * Each operation first calls ScriptExecutor.ThrowIfAborted, so an aborted script stops at its next
 * spreadsheet call. Conversion and save failures are shown in a message box rather than thrown.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Collections.Generic;
using Taldarix.Scripting.Core;
using Taldarix.Common;

namespace Taldarix.Scripting
{
	public class ExcelHelper
	{
		private ExcelPackage xlPackage;
		private ExcelWorksheet xlWorkSheet;
		/// <summary>
		/// Every sheet added so far, kept so Save can autofit the columns of each one.
		/// </summary>
		private List<ExcelWorksheet> xlWorkSheets = new List<ExcelWorksheet>();

		public ExcelHelper()
		{
			xlPackage = new ExcelPackage();
		}

		public ExcelWorksheet AddWorksheet(string name)
		{
			ScriptExecutor.ThrowIfAborted();

			// Replaces the current sheet; earlier sheets stay reachable only through the returned
			// object and the list.
			xlWorkSheet = xlPackage.Workbook.Worksheets.Add(name);
			xlWorkSheets.Add(xlWorkSheet);
			return xlWorkSheet;
		}

		public void SetCell(int line, int col, string contents)
		{
			ScriptExecutor.ThrowIfAborted();

			xlWorkSheet.Cells[line, col].Value = contents;
		}

		public void SetCellInt(int row, int col, int value)
		{
			ScriptExecutor.ThrowIfAborted();

			xlWorkSheet.Cells[row, col].Value = value;
		}

		public void SetCellDouble(int row, int col, double value)
		{
			ScriptExecutor.ThrowIfAborted();

			xlWorkSheet.Cells[row, col].Value = value;
		}

		public void SetCellDateTime(int row, int col, DateTime value)
		{
			ScriptExecutor.ThrowIfAborted();

			xlWorkSheet.Cells[row, col].Value = value;
		}

		public void SetCellDoubleFromString(int row, int col, string value)
		{
			ScriptExecutor.ThrowIfAborted();

			try
			{
				// A string that does not parse shows a dialog and leaves the cell unchanged, so
				// the script keeps running.
				double val = Convert.ToDouble(value);
				xlWorkSheet.Cells[row, col].Value = val;
			}
			catch
			{
				StaticDialogBoxManager.ShowMessage(string.Format("ExcelHelper.SetCellDoubleFromString - invalid double: {0}", value), "", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		public void SetCellFormula(int row, int col, string value)
		{
			ScriptExecutor.ThrowIfAborted();

			xlWorkSheet.Cells[row, col].Formula = value;
		}

		public void SetCellBackground(int row, int col, Color color)
		{
			ScriptExecutor.ThrowIfAborted();

			xlWorkSheet.Cells[row, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
			xlWorkSheet.Cells[row, col].Style.Fill.BackgroundColor.SetColor(color);
		}

		public string GetCell(int line, int col)
		{
			ScriptExecutor.ThrowIfAborted();

			// Convert.ToString turns an empty cell's null value into an empty string.
			return Convert.ToString(xlWorkSheet.Cells[line, col].Value);
		}

		public void Save(string fileName)
		{
			//autofit the column width
			foreach (ExcelWorksheet ws in xlWorkSheets)
			{
				ScriptExecutor.ThrowIfAborted();
				ws.Cells.AutoFitColumns(0);
			}

			ScriptExecutor.ThrowIfAborted();

			try
			{
				FileInfo outputFile = new FileInfo(fileName);
				// An existing file is deleted first and a fresh FileInfo is created, so SaveAs
				// writes a new file.
				if (outputFile.Exists)
				{
					outputFile.Delete();
					outputFile = new FileInfo(fileName);
				}
				xlPackage.SaveAs(outputFile);
			}
			catch (Exception e)
			{
				StaticDialogBoxManager.ShowMessage("Invalid file name: " + fileName + "\n" + e.Message, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}
	}
}
