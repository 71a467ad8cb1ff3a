/*
 * Column-and-row point that compares by coordinates only, so IsSelected plays no part in equality
 * or hashing and two points at the same spot collapse into one in a HashSet. CreateSet expands two
 * corners into every point of the rectangle between them.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace Taldarix.SonoLab.PlateDiagram
{
	public class WellPoint
	{
		public int ColumnNumber { get; set; }
		public int RowNumber { get; set; }
		public bool IsSelected { get; set; } 

		public WellPoint() { }

		public WellPoint(int column, int row, bool isSelected = false)
		{
			ColumnNumber = column;
			RowNumber = row;
			IsSelected = isSelected;
		}

		public HashSet<WellPoint> CreateSet(WellPoint that)
		{
			// The corners may be given in any order: (3, 1) and (1, 2) yield columns 1..3 by rows
			// 1..2, which is six unselected points.
			int column1 = ColumnNumber <= that.ColumnNumber ? ColumnNumber : that.ColumnNumber;
			int column2 = ColumnNumber >= that.ColumnNumber ? ColumnNumber : that.ColumnNumber;
			int row1 = RowNumber <= that.RowNumber ? RowNumber : that.RowNumber;
			int row2 = RowNumber >= that.RowNumber ? RowNumber : that.RowNumber;

			var set = new HashSet<WellPoint>();
			for (int x = column1; x <= column2; x++)
			{
				for (int y = row1; y <= row2; y++)
				{
					set.Add(new WellPoint(x, y, false));
				}
			}
			return set;
		}

		public HolderPosition GetHolderPosition() =>
			HolderPositionHelper.ColumnAndRowNumbersToHolderPosition(ColumnNumber, RowNumber);

		public override string ToString()
		{
			return string.Format("[ {0}, {1} ]", ColumnNumber, RowNumber);
		}

		public override bool Equals(object thatObject)
		{
			WellPoint wellPoint = thatObject as WellPoint;
			return (object)wellPoint != null
				? ColumnNumber == wellPoint.ColumnNumber && RowNumber == wellPoint.RowNumber
				: false;
		}

		/// <summary>
		/// Equal coordinates always give equal hashes, which keeps the hash consistent with Equals.
		/// </summary>
		public override int GetHashCode() => ColumnNumber.GetHashCode() + RowNumber.GetHashCode();

		public static bool operator ==(WellPoint point1, WellPoint point2)
		{
			// Two nulls are equal; if only one side is null the result is false.
			if ((object)point1 == null && (object)point2 == null)
				return true;
			if ((object)point1 == null || (object)point2 == null)
				return false;
			return point1.Equals(point2);
		}

		public static bool operator !=(WellPoint point1, WellPoint point2)
		{
			return !(point1 == point2);
		}
	}
}
