namespace Taldarix.SonoLab.PlateDiagram
{
	/// <summary>
	/// How the plate diagram selects: the editor chooses Columns for a line transducer and None otherwise.
	/// </summary>
	public enum PlateDiagramSelectionMode
	{
		None,
		Columns,
		Wells,
		ColumnRange,
	}

	/// <summary>
	/// How the plate diagram is drawn: Horizontal (landscape) unrotated, Portrait turned 90 degrees.
	/// </summary>
	public enum UIOrientation
	{
		Horizontal,
		Portrait,
		Landscape = Horizontal,
	}

	/// <summary>
	/// The extent of the selected wells (GetSelectedBoundingBox); it starts inverted so the first well sets it.
	/// </summary>
	public class PlateBoundingBox
	{
		public int MinColumn { get; set; } = int.MaxValue;
		public int MaxColumn { get; set; } = int.MinValue;
		public int MinRow { get; set; } = int.MaxValue;
		public int MaxRow { get; set; } = int.MinValue;
	}
}
