/*
 * Holds a grid of column view models, each owning its wells, and lets callers and the UI select
 * wells one at a time, by row, by column, by column range or all at once. Selected wells are
 * chained through their Previous and Next links from FirstWellViewModel to LastWellViewModel. Each
 * well's SequenceNumber is its 1-based place in that chain, so the order of picking becomes the
 * order of numbering. Initialize must run before any selection call, because every lookup indexes
 * ColumnViewModels by a 1-based column number. SetNextSequenceNumber appends wells,
 * ClearSelectionAndSequenceNumber removes them and renumbers the rest, and Sort and
 * SetSequenceNumbers rebuild the numbering in a chosen order, while the bounding-box helpers
 * report the selected extent and the empty rows and columns inside it.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using MethodEditorGUI;
using MethodEditorGUI.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Taldarix.SonoLab.PlateDiagram
{
	/// <summary>
	/// Dialog view model over the plate grid; selection flags live on the wells themselves, and
	/// this class keeps only the head and tail of the pick-order chain.
	/// </summary>
	public class PlateDiagramViewModel : DialogViewModelBase
	{
		private PlateDiagramSelectionMode _selectionMode;
		private int _columnCount;
		private int _rowCount;
		private bool _renderFourWells;
		private bool _renderSixteenWells;
		private UIOrientation _orientation;
		private bool _allowUISelection;

		#region Constructor
		public PlateDiagramViewModel()
		{
			ColumnViewModels = new ObservableCollection<ColumnViewModel>();
			RowViewModels = new ObservableCollection<RowViewModel>();
		}
		#endregion // Constructors

		#region Update/Initialization
		public PlateDiagramSelectionMode SelectionMode
		{
			get => _selectionMode;
			set => SetProperty(ref _selectionMode, value);
		}

		public int ColumnCount
		{
			get => _columnCount;
			private set => SetProperty(ref _columnCount, value);
		}

		public int RowCount
		{
			get => _rowCount;
			private set => SetProperty(ref _rowCount, value);
		}

		/// <summary>
		/// True only when both RenderFourWells and RenderSixteenWells are false.
		/// </summary>
		public bool RenderOneWell => !RenderFourWells && !RenderSixteenWells;

		public bool RenderFourWells
		{
			get => _renderFourWells;
			set => SetProperty(ref _renderFourWells, value);
		}

		public bool RenderSixteenWells
		{
			get => _renderSixteenWells;
			set => SetProperty(ref _renderSixteenWells, value);
		}

		public UIOrientation Orientation
		{
			get => _orientation;
			private set
			{
				SetProperty(ref _orientation, value);
				// RotateAngle is computed from Orientation and has no backing field, so its change
				// notice is raised here by name.
				RaisePropertyChanged("RotateAngle");
			}
		}

		/// <summary>
		/// Horizontal draws the diagram unrotated; every other orientation turns it 90 degrees.
		/// </summary>
		public double RotateAngle => Orientation == UIOrientation.Horizontal ? 0 : 90;


		/// <summary>
		/// Toggling is allowed only in None, Columns and Wells modes, so in ColumnRange mode
		/// ToggleColumn and ToggleWell do nothing.
		/// </summary>
		public bool AllowToggle => SelectionMode == PlateDiagramSelectionMode.None || SelectionMode == PlateDiagramSelectionMode.Columns || SelectionMode == PlateDiagramSelectionMode.Wells;
	

		public bool AllowExtendMode => SelectionMode == PlateDiagramSelectionMode.None || SelectionMode == PlateDiagramSelectionMode.Columns;
		

		public bool AllowUISelection
		{
			get => _allowUISelection;
			set => SetProperty(ref _allowUISelection, value);
		}

		public ObservableCollection<ColumnViewModel> ColumnViewModels { get; private set; }

		public ObservableCollection<RowViewModel> RowViewModels { get; private set; }

		/// <summary>
		/// Fixed well button size for the view to bind to.
		/// </summary>
		public int ButtonSize => 30;

		// The wells selected, with the first selected well at the head.
		public WellViewModel FirstWellViewModel { get; set; }

		// The wells selected, with the last selected well at the tail.
		public WellViewModel LastWellViewModel { get; set; }

		/// <summary>
		/// Raised through PublishPlateDiagramChanged; within this class, ClearSelection, Clear,
		/// SetColumnRange, Sort and ToggleRow raise it.
		/// </summary>
		public event Action Changed;

		/// <summary>
		/// Governs whether SelectAndSetNextSequenceNumber and ClearSelectionAndSequenceNumber
		/// maintain the chain and the numbers; Sort and SetSequenceNumbers number wells regardless.
		/// </summary>
		public bool DisplaySequenceNumbers { get; set; } = true;


		/// <summary>
		/// Reinitialize the diagram with the specified number of columns and rows, selection mode, and orientation.
		/// </summary>
		public void Initialize(int columnCount, int rowCount, UIOrientation orientation, PlateDiagramSelectionMode selectionMode, 
			bool allowUISelection = false, bool renderFourWells = false, bool renderSixteenWells = false)
		{
			// The counts are set before the collections are rebuilt, and their setters are
			// private, so only this method and Clear can size the grid.
			ColumnCount = columnCount;
			RowCount = rowCount;
			Orientation = orientation;
			SelectionMode = selectionMode;
			RenderFourWells = renderFourWells;
			RenderSixteenWells = renderSixteenWells;
			AllowUISelection = allowUISelection;

			// Old column and row view models are discarded and rebuilt, numbered from 1.
			ColumnViewModels.Clear();
			for (int i = 1; i <= ColumnCount; i++)
				ColumnViewModels.Add(new ColumnViewModel(this, i));

			RowViewModels.Clear();
			for (int i = 1; i <= RowCount; i++)
				RowViewModels.Add(new RowViewModel(this) { RowNumber = i });
		}
		#endregion // Update/Initialization

		#region Toggle
		/// <summary>
		/// Select or Deselect the specified Row
		/// </summary>
		/// <param name="rowNumber"></param>
		public void ToggleRow(int rowNumber)
		{
			if (AllowToggle && SelectionMode == PlateDiagramSelectionMode.Wells)
			{
				// If all the columns in the row are currently selected, then we deselect; otherwise we select them.
				bool setVal = !ColumnViewModels.All(cvm => cvm.WellViewModels[rowNumber - 1].IsSelected);

				// Now select or deselect the columns.
				foreach (ColumnViewModel cvm in ColumnViewModels)
				{
					// Rows are 1-based, so row 1 is index 0 in each column's well list.
					var wvm = cvm.WellViewModels[rowNumber - 1];
					if (wvm.IsSelected != setVal)
					{
						// Only wells whose state actually changes are touched, and Changed fires
						// once for each changed well rather than once for the row.
						SetSelectionAndSequenceNumber(wvm, setVal);
						PublishPlateDiagramChanged();
					}
				}
			}
		}

		/// <summary>
		/// Select or Deselect the specified Column
		/// </summary>
		public void ToggleColumn(int columnNumber)
		{
			if (AllowToggle)
				ColumnViewModels[columnNumber - 1].ToggleColumn();
		}

		/// <summary>
		/// Select or Deselect the specified well
		/// </summary>
		public void ToggleWell(WellPoint wellPoint)
		{
			ToggleWell(wellPoint.ColumnNumber, wellPoint.RowNumber);
		}

		/// <summary>
		/// Select or Deselect the specified well
		/// </summary>
		public void ToggleWell(int column, int row)
		{
			if (AllowToggle)
			{
				// A zero column or row means no well and is ignored; other numbers are used as
				// 1-based indexes.
				if (column == 0 || row == 0) return;
				ColumnViewModels[column - 1].ToggleWell(row);
			}
		}

		public void Toggle(WellPoint wellPoint)
		{
			// Columns mode toggles the whole column of the point, Wells mode toggles the single
			// well, and None and ColumnRange do nothing here.
			switch (SelectionMode)
			{
				case PlateDiagramSelectionMode.Columns:
					ToggleColumn(wellPoint.ColumnNumber);
					break;
				case PlateDiagramSelectionMode.Wells:
					ToggleWell(wellPoint);
					break;
			}
		}
		#endregion // Toggle

		#region Select
		/// <summary>
		/// Select all columns and rows
		/// </summary>
		public void SetAllWells()
		{
			// Row-major order sets the numbering: on a 3-column plate with nothing selected,
			// column 1 row 2 gets number 4. Wells already selected keep their numbers and are
			// skipped.
			for (int row = 1; row <= RowCount; row++)
			{
				for (int col = 1; col <= ColumnCount; col++)
				{
					var wvm = GetWellViewModel(col, row);
					SelectAndSetNextSequenceNumber(wvm);
				}
			}
		}

		/// <summary>
		/// Deselect all columns and rows
		/// </summary>
		public void ClearSelection()
		{
			// Both ends are dropped before the wells are reset; old Previous and Next links left
			// on wells are overwritten when SetNextSequenceNumber next appends them.
			FirstWellViewModel = LastWellViewModel = null;
			foreach (ColumnViewModel cvm in ColumnViewModels)
			{
				foreach (WellViewModel wvm in cvm.WellViewModels)
				{
					wvm.SequenceNumber = 0;
					wvm.IsSelected = false;
				}
			}
			PublishPlateDiagramChanged();
		}

		public void Clear()
		{
			// Leaves an empty grid with no columns, rows or chain until Initialize runs again.
			ColumnCount = RowCount = 0;
			FirstWellViewModel = LastWellViewModel = null;
			ColumnViewModels.Clear();
			RowViewModels.Clear();
			PublishPlateDiagramChanged();
		}

		/// <summary>
		/// Select/Deselect the specified column
		/// </summary>
		public void SetColumn(int columnNumber, bool value)
		{
			// Column numbers above the count are ignored.
			if (columnNumber > ColumnViewModels.Count)
				return;

			ColumnViewModels[columnNumber - 1].SetColumn(value);
		}

		/// <summary>
		/// Select/Deselect the specified row
		/// </summary>
		public void SetRow(int rowNumber, bool value)
		{
			// Passes the row to every column's SetWell, so one well changes per column.
			foreach (ColumnViewModel c in ColumnViewModels)
				c.SetWell(rowNumber, value);
		}

		/// <summary>
		/// Select/Deselect the specified well
		/// </summary>
		public void SetWell(WellPoint wellPoint, bool value) =>
			SetWell(wellPoint.ColumnNumber, wellPoint.RowNumber, value);

		/// <summary>
		/// Select/Deselect the specified well
		/// </summary>
		public WellViewModel SetWell(int column, int row, bool value)
		{
			// Positions beyond the grid return null instead of a well.
			if (column > ColumnCount || row > RowCount)
				return null;
			
			return ColumnViewModels[column - 1].SetWell(row, value);
		}

		public void Set(WellPoint wellPoint, bool value)
		{
			// ColumnRange selects single columns the same way as Columns; None selects nothing.
			switch (SelectionMode)
			{
				case PlateDiagramSelectionMode.Columns:
				case PlateDiagramSelectionMode.ColumnRange:
					SetColumn(wellPoint.ColumnNumber, value);
					break;
				case PlateDiagramSelectionMode.Wells:
					SetWell(wellPoint, value);
					break;
			}
		}

		public void SetColumnRange(int startColumnNumber, int endColumnNumber, bool value)
		{
			// The ends may come in either order, so (5, 2) is swapped to columns 2..5, and Changed
			// fires once after the whole range is set.
			if (startColumnNumber > endColumnNumber)
				SystemHelpers.SwapValues(ref startColumnNumber, ref endColumnNumber);

			for (int i = startColumnNumber; i <= endColumnNumber; i++)
				SetColumn(i, value);
			PublishPlateDiagramChanged();
		}

		/// <summary>
		/// Returns true if and only if the well is selected.
		/// </summary>
		public bool GetIsSelected(WellPoint wellPoint) =>
			GetIsSelected(wellPoint.ColumnNumber, wellPoint.RowNumber);

		/// <summary>
		/// Returns true if and only if the well is selected.
		/// </summary>
		public bool GetIsSelected(int columnNumber, int rowNumber) =>
			ColumnViewModels[columnNumber - 1].GetIsSelected(rowNumber);

		public void SetColumns(List<HolderPosition> holderPositions)
		{
			foreach (var holderPosition in holderPositions)
			{
				// None positions carry no column and are skipped; every other position selects its
				// whole column.
				if (holderPosition == HolderPosition.None)
					continue;
				SetColumn(holderPosition.GetColumnNumber(), true);
			}
		}

		public void SetWells(IEnumerable<HolderPosition> positions)
		{
			foreach (var holderPosition in positions)
			{
				var wvm = GetWellViewModel(holderPosition);
				// Positions off the grid resolve to null and are skipped, and the order of the
				// positions becomes the sequence order for wells not already selected.
				SelectAndSetNextSequenceNumber(wvm); 
			}
		}

		private WellViewModel GetWellViewModel(HolderPosition position)
		{
			return GetWellViewModel(position.GetColumnNumber(), position.GetRowNumber());
		}

		private WellViewModel GetWellViewModel(int columnNumber, int rowNumber)
		{
			// Both numbers are 1-based and checked against the actual collections, so out-of-range
			// positions give null rather than an exception.
			if (columnNumber >= 1 && columnNumber <= ColumnViewModels.Count)
			{
				ColumnViewModel columnViewModel = ColumnViewModels[columnNumber - 1];
				if (rowNumber >= 1 && rowNumber <= columnViewModel.WellViewModels.Count)
					return columnViewModel.WellViewModels[rowNumber - 1];
			}
			return null;
		}

		public IEnumerable<HolderPosition> GetSelectedWells()
		{
			var holderPositions = new List<HolderPosition>();
			// Walking the chain from head to tail returns wells in sequence-number order, which is
			// pick order unless Sort or SetSequenceNumbers rebuilt it. Wells selected while
			// DisplaySequenceNumbers was false are not in the chain.
			WellViewModel wellViewModel = FirstWellViewModel;
			while (wellViewModel != null)
			{
				holderPositions.Add(wellViewModel.WellPoint.GetHolderPosition());
				wellViewModel = wellViewModel.NextWellViewModel;
			}
			return holderPositions;
		}

		public List<HolderPosition> GetSelectedColumns()
		{
			// A column counts as selected when its first well is selected, and the result holds
			// that first well's position for each such column.
			return ColumnViewModels
				.Where(columnViewModel => columnViewModel.WellViewModels[0].IsSelected)
				.Select(columnViewModel => columnViewModel.WellViewModels[0].WellPoint.GetHolderPosition())
				.ToList();
		}
		#endregion // Select

		#region Sequence Numbers
		public void SetSelectionAndSequenceNumber(WellViewModel wellViewModel, bool value)
		{
			if (value)
			{
				SelectAndSetNextSequenceNumber(wellViewModel);
			}
			else
			{
				ClearSelectionAndSequenceNumber(wellViewModel);
			}
		}

		public void SelectAndSetNextSequenceNumber(WellViewModel wellViewModel)
		{
			// Null and already-selected wells are skipped, so this path never appends a well
			// twice.
			if (wellViewModel != null && !wellViewModel.IsSelected)
			{
				// With DisplaySequenceNumbers false the well is only marked selected, so it stays
				// out of the chain and is left out by GetSelectedWells and NumberOfWellsSelected.
				if (DisplaySequenceNumbers)
					SetNextSequenceNumber(wellViewModel);
				wellViewModel.IsSelected = true;
			}
		}

		public void Sort(WellOrderEnumerator wellOrderEnumerator)
		{
			// The wells are ordered, so sort the selected entries first to last.
			FirstWellViewModel = LastWellViewModel = null;
			// The chain is emptied first, so each selected well the enumerator reaches is appended
			// and numbers restart at 1 in enumerator order; unselected or off-grid points are
			// passed over.
			while (wellOrderEnumerator.MoveNext())
			{
				WellPoint wellPoint = wellOrderEnumerator.Current;
				WellViewModel wellViewModel = GetWellViewModel(wellPoint.ColumnNumber, wellPoint.RowNumber);
				if (wellViewModel != null && wellViewModel.IsSelected)
					SetNextSequenceNumber(wellViewModel);
			}
			PublishPlateDiagramChanged();
		}

		/// <summary>
		/// Set the next sequence number from the last sequence number.
		/// </summary>
		private void SetNextSequenceNumber(WellViewModel wellViewModel)
		{
			int newSequenceNumber = 0;
			// The chain is valid only when First and Last are both null or both set; a mismatch
			// throws rather than corrupting the links.
			if (LastWellViewModel == null)
			{
				if (FirstWellViewModel != null)
					throw new Exception("Inconsistent doubly linked list: Last is null but first isn't");

				newSequenceNumber = 1;
				LastWellViewModel = FirstWellViewModel = wellViewModel;
				wellViewModel.PreviousWellViewModel = wellViewModel.NextWellViewModel = null;
			}
			else
			{
				if (FirstWellViewModel == null)
					throw new Exception("Inconsistent doubly linked list: Last is not null but first is null");

				// Numbering continues from the tail: with wells numbered 1 and 2, the appended
				// well becomes 3 and the new tail.
				newSequenceNumber = LastWellViewModel.SequenceNumber + 1;
				LastWellViewModel.NextWellViewModel = wellViewModel;
				wellViewModel.PreviousWellViewModel = LastWellViewModel;
				LastWellViewModel = wellViewModel;
				wellViewModel.NextWellViewModel = null;
			}
			// Appending also selects the well, so SetSequenceNumbers selects every well it
			// numbers.
			wellViewModel.IsSelected = true;
			wellViewModel.SequenceNumber = newSequenceNumber;
		}

		/// <summary>
		/// Deselect the well and adjust sequence numbers of subsequent wells.
		/// </summary>
		public void ClearSelectionAndSequenceNumber(WellViewModel wellViewModel)
		{
			// A sequence number of 0 means the well is not in the chain, so only its IsSelected
			// flag is cleared.
			if (wellViewModel.SequenceNumber != 0)
			{
				// remove from the linked list of sequence numbers
				if (DisplaySequenceNumbers)
				{
					// Unlinking patches the neighbours in both directions and moves the head or
					// the tail when the well sits at an end.
					if (wellViewModel.PreviousWellViewModel == null)
						// First selected well
						FirstWellViewModel = wellViewModel.NextWellViewModel;
					else
						wellViewModel.PreviousWellViewModel.NextWellViewModel = wellViewModel.NextWellViewModel;

					if (wellViewModel.NextWellViewModel == null)
						// Last selected well
						LastWellViewModel = wellViewModel.PreviousWellViewModel;
					else
						wellViewModel.NextWellViewModel.PreviousWellViewModel = wellViewModel.PreviousWellViewModel;
				}

				wellViewModel.SequenceNumber = 0;

				if (DisplaySequenceNumbers)
				{
					// Decrement the sequence numbers of all subsequent wells.
					var nextWellViewModel = wellViewModel.NextWellViewModel;
					// The successor is captured before the well's own links are cut. For example,
					// removing B from A(1), B(2), C(3) leaves A as C's Previous, so C is
					// renumbered 2.
					wellViewModel.PreviousWellViewModel = wellViewModel.NextWellViewModel = null;
					UpdateSequenceNumbers(nextWellViewModel);
				}
			}
			wellViewModel.IsSelected = false;
		}

		/// <summary>
		/// Update sequence numbers following the last sequence number.
		/// </summary>
		public void UpdateSequenceNumbers(WellViewModel wellViewModel = null)
		{
			// Force a property changed event for all subsequent
			// well sequence numbers.
			wellViewModel = wellViewModel ?? FirstWellViewModel;
			if (wellViewModel != null)
			{
				// Numbering resumes from the predecessor's number, or from 1 at the head; called
				// with no argument, it renumbers the whole chain from FirstWellViewModel.
				var sequenceNumber = wellViewModel.PreviousWellViewModel == null 
					? 1 
					: wellViewModel.PreviousWellViewModel.SequenceNumber + 1;
				while (wellViewModel != null)
				{
					wellViewModel.SequenceNumber = sequenceNumber++;
					wellViewModel = wellViewModel.NextWellViewModel;
				}
			}
		}

		public void SetSequenceNumbers(HashSet<WellPoint> wellPoints)
		{
			// The set has no order, so the points are sorted by row and then by column before
			// numbering. Wells that already have a number stay where they are, and new ones are
			// appended after the tail.
			var sortedWellPoints = new List<WellPoint>(wellPoints);
			sortedWellPoints.Sort(RowColumnSort);
			foreach (var wellPoint in sortedWellPoints)
			{
				var wellViewModel = GetWellViewModel(wellPoint.GetHolderPosition());
				if (wellViewModel != null && wellViewModel.SequenceNumber == 0)
					SetNextSequenceNumber(wellViewModel);
			}
		}
		#endregion // Sequence Numbers

		#region Handlers
		public void ToggleAllWells()
		{
			// On an empty 0 by 0 grid, the chain count of 0 equals the well count of 0, so this
			// call clears rather than selects.
			if (AllWellsAreSelected())
				ClearSelection();
			else
				SetAllWells();
		}

		public bool AllWellsAreSelected()
		{
			// Counts the chain, not the IsSelected flags, so wells selected without sequence
			// numbering are not counted.
			return NumberOfWellsSelected() == RowCount * ColumnCount;
		}

		public int NumberOfWellsSelected()
		{
			// Walks the whole chain on every call, so the cost grows with the number of selected
			// wells.
			WellViewModel wellViewModel = FirstWellViewModel;
			int result = 0;
			while (wellViewModel != null)
			{
				result++;
				wellViewModel = wellViewModel.NextWellViewModel;
			}
			return result;
		}

		public void PublishPlateDiagramChanged()
		{
			Changed?.Invoke();
		}
		#endregion // Handlers

		#region Bounding Box
		public PlateBoundingBox GetSelectedBoundingBox()
		{
			// The box is widened from PlateBoundingBox's starting values by each selected well's
			// column and row; with nothing selected, the result is just those starting values.
			PlateBoundingBox result = new PlateBoundingBox();
			foreach (ColumnViewModel cvm in ColumnViewModels)
			{
				foreach (WellViewModel wvm in cvm.WellViewModels)
				{
					if (wvm.IsSelected)
					{
						result.MinColumn = Math.Min(result.MinColumn, wvm.WellPoint.ColumnNumber);
						result.MaxColumn = Math.Max(result.MaxColumn, wvm.WellPoint.ColumnNumber);
						result.MinRow = Math.Min(result.MinRow, wvm.WellPoint.RowNumber);
						result.MaxRow = Math.Max(result.MaxRow, wvm.WellPoint.RowNumber);
					}
				}
			}
			return result;
		}

		public List<int> GetColumnNumbersWithNoSelection(PlateBoundingBox boundingBox)
		{
			List<int> result = new List<int>();
			// For each column inside the box, only its wells in rows MinRow..MaxRow are checked.
			// For rows 3..5, two wells are skipped and three taken, and a column with none of them
			// selected is listed.
			for (int column = boundingBox.MinColumn; column <= boundingBox.MaxColumn; column++)
			{
				if (ColumnViewModels[column - 1].WellViewModels.Skip(boundingBox.MinRow - 1).Take(boundingBox.MaxRow - boundingBox.MinRow + 1).All(wellViewModel => !wellViewModel.IsSelected))
					result.Add(column);
			}
			return result;
		}

		public List<int> GetRowNumbersWithNoSelection(PlateBoundingBox boundingBox)
		{
			List<int> result = new List<int>();
			for (int rowNumber = boundingBox.MinRow; rowNumber <= boundingBox.MaxRow; rowNumber++)
			{
				// Mirrors the column check: for each row in the box, only columns
				// MinColumn..MaxColumn are examined, and the row is listed when none of their
				// wells in that row is selected.
				if (ColumnViewModels.Skip(boundingBox.MinColumn - 1).Take(boundingBox.MaxColumn - boundingBox.MinColumn + 1).All(columnViewModel => !columnViewModel.WellViewModels[rowNumber - 1].IsSelected))
					result.Add(rowNumber);
			}
			return result;
		}
		#endregion // Bounding Box

		#region Helpers
		/// <summary>
		/// A WellPoint implements a X, Y point on the wells.  This is easier to handle than an HolderPosition which is not stored
		/// as a well/column.  Within a HashSet, the points are not ordered.  To capture wells in a reasonable order (by row,
		/// and then by column), we sort the wells in the HashSet and then we return those in a reasonable order.
		/// </summary>
		private int RowColumnSort(WellPoint wellPoint1, WellPoint wellPoint2)
		{
			// Rows compare first and then columns, so (column 2, row 1) sorts before (column 1,
			// row 2); equal points give 0.
			if (wellPoint1 == wellPoint2)
				return 0;
			if (wellPoint1.RowNumber < wellPoint2.RowNumber)
				return -1;
			if (wellPoint1.RowNumber > wellPoint2.RowNumber)
				return 1;
			if (wellPoint1.ColumnNumber < wellPoint2.ColumnNumber)
				return -1;
			return 1;
		}
		#endregion // Helpers

		private static ILogger _logger = LoggerManager.GetLogger();
	}
}
