/*
 * Plain settable description of a plate layout with nullable pitches for unset spacing; ToString
 * returns DisplayText, so a control listing plates shows that text.
 */
namespace Taldarix.Common
{
	public class PlateSize
	{
		public string DisplayText
		{
			get;
			set;
		}
		public int NumberOfColumns
		{
			get;
			set;
		}
		public int NumberOfRows
		{
			get;
			set;
		}
		public float? ColumnPitch
		{
			get;
			set;
		}
		public float? RowPitch
		{
			get;
			set;
		}
		public bool IsCustom
		{
			get;
			set;
		}
		public override string ToString()
		{
			return DisplayText;
		}
	};
}
