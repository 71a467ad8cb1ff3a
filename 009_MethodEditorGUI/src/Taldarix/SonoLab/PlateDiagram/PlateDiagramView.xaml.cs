/*
 * Turns mouse and key input on the plate diagram into well or column selections in the plate
 * diagram view model. A press on a well records the anchor. Once the pointer moves more than NEAR
 * pixels, the mouse is captured and each move recomputes the rectangle from anchor to pointer,
 * marking wells inside it selected and restoring wells that leave it. Releasing the left button, a
 * second press, or any non-shift key ends the gesture: a drag commits sequence numbers or a column
 * range, and a plain click toggles one well or selects one column.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.PlateDiagram
{
	/// <summary>
	/// Interaction logic for PlateDiagramView.xaml
	/// </summary>
	public partial class PlateDiagramView : UserControlViewBase
	{
		const int NEAR = 6;  // must move at least 6 pixels before dragging starts slection
		private PlateDiagramViewModel _plateDiagramViewModel;
		private bool _isSelecting;
		private bool _hasMoved;
		private WellPoint _anchorWellPoint;
		private Point _lastMousePoint;   // last mouse position in the window (CANVAS)
		/// <summary>
		/// Wells covered by the drag so far. Each WellPoint keeps in IsSelected the model state it
		/// had before the drag reached it, so wells can be restored when the rectangle shrinks.
		/// Null until the first real move.
		/// </summary>
		private HashSet<WellPoint> _currentSelection;  
		private bool _extendMode;
		private Window _keyWindow;
		private bool ColumnSelectionMode => _plateDiagramViewModel.SelectionMode == PlateDiagramSelectionMode.Columns || _plateDiagramViewModel.SelectionMode == PlateDiagramSelectionMode.ColumnRange;
		
		public PlateDiagramView()
		{
			InitializeComponent();
			DataContextChanged += PlateDiagramView_DataContextChanged;
			
			// Any key press ends the selection promptly
			Loaded += PlateDiagramView_Loaded;
			Unloaded += PlateDiagramView_Unloaded;
		}

		private void PlateDiagramView_Loaded(object sender, RoutedEventArgs e)
		{
			_keyWindow?.RemoveHandler(Keyboard.KeyDownEvent, new KeyEventHandler(HandleKeyChange));
			_keyWindow = Window.GetWindow(this);
			_keyWindow?.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(HandleKeyChange), true);
		}

		private void PlateDiagramView_Unloaded(object sender, RoutedEventArgs e)
		{
			_keyWindow?.RemoveHandler(Keyboard.KeyDownEvent, new KeyEventHandler(HandleKeyChange));
			_keyWindow = null;
		}

		private void HandleKeyChange(object sender, KeyEventArgs e)
		{
			if (UIHelpers.IsShift(e.Key))   return;   // don't count shift since we might have shift-drag
			EndSelection();
		}

		private void PlateDiagramView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			_plateDiagramViewModel = DataContext as PlateDiagramViewModel;
		}
		
		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			// A second press while a gesture is active, for example another button mid-drag, only
			// ends that gesture.
			if (_isSelecting)
			{
				EndSelection();
				return;
			}
			
			_isSelecting = false;
			
			_extendMode = IsExtendMode();  // only valid at the start
			_lastMousePoint = e.GetPosition(SelectionCanvas);
			
			// It is ok if the well point is not valid - the drag will prune it to a good value
			_anchorWellPoint = ConvertToWellPoint(_lastMousePoint, 0);
			// A minimum of 0 makes a press on the header strip give 0, so such presses never start
			// a selection; in column modes a press below the header still maps to row 1.
			if (_anchorWellPoint.ColumnNumber != 0 && _anchorWellPoint.RowNumber != 0 && _plateDiagramViewModel.AllowUISelection )
			{
				_currentSelection = null;     
				_isSelecting = true;  // wait until you move the mouse before selecting	
			}
			_hasMoved = false;
			e.Handled = true;   // do not allow Canvas to see this event
		}

		private bool IsExtendMode() => _plateDiagramViewModel.AllowExtendMode && UIHelpers.IsShiftKeyDown() ;
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			var point = e.GetPosition(SelectionCanvas); 
			// After the first real move, _hasMoved skips the NEAR test, so every later move
			// updates the selection.
			if (_isSelecting && (_hasMoved || !UIHelpers.IsNear(point, _lastMousePoint, NEAR)))
			{
				if (!_hasMoved)
				{
					CaptureMouse();
				}
				_hasMoved = true;
				
				_lastMousePoint = point;
				
				// Clamp to extent of the visible wells
				var newEndPoint = ConvertToWellPoint(point, 1);
			
				// we need store the current selection so we can determine which ones went from selected to deselected
				HashSet<WellPoint> newSelection = _anchorWellPoint.CreateSet(newEndPoint);
				// On the first move without shift, the whole model selection is cleared before the
				// states are recorded, so wells later dropped from the rectangle go back to
				// unselected.
				if (_currentSelection == null)
				{
					if (!_extendMode)
					{
						// clear all selection in model
						_plateDiagramViewModel.ClearSelection();
					}
					_currentSelection = newSelection;
					// populate the IsSelected
					PopulateIsSelected(_currentSelection);
				}
				else
				{
					// Wells that left the rectangle are found by WellPoint equality, set back and
					// dropped; wells still inside keep the state they recorded when first added.
					HashSet<WellPoint> noLongerSelected = new HashSet<WellPoint>(_currentSelection);
					noLongerSelected.ExceptWith(newSelection);
					foreach (var wp in noLongerSelected)
					{
						UpdateUnselectedWellPoint(wp);
						_currentSelection.Remove(wp);
					}

					AddNewWellPoints(newSelection);
				}
				UpdateSelection();	
			}	
		}

		private void UpdateUnselectedWellPoint(WellPoint wellPoint)
		{
			// in extend mode, use the current selection, else totally off from starting point
			bool isSelected = _extendMode ? wellPoint.IsSelected : false;
			_plateDiagramViewModel.Set(wellPoint, isSelected);
		}

		private void AddNewWellPoints(HashSet<WellPoint> newSelection)
		{
			foreach (var wp in newSelection)
			{
				if (!_currentSelection.Contains(wp))
				{
					// A well re-entering the rectangle reads the model again; since it was
					// restored when it left, this gives its state from before the drag.
					wp.IsSelected = _plateDiagramViewModel.GetIsSelected(wp);
					_currentSelection.Add(wp);
				}
			}
		}
		
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			EndSelection();		
		}

		private void EndSelection()
		{
			if (_isSelecting)
			{
				if (_hasMoved)
				{
					if (_plateDiagramViewModel.SelectionMode == PlateDiagramSelectionMode.ColumnRange )
					{
						// select a range of column - by drag
						var newEndRange = ConvertToWellPoint(_lastMousePoint);
						_plateDiagramViewModel.SetColumnRange(_anchorWellPoint.ColumnNumber, newEndRange.ColumnNumber, true);
					}
					else if (_plateDiagramViewModel.SelectionMode == PlateDiagramSelectionMode.Wells)
					{
						_plateDiagramViewModel.SetSequenceNumbers(_currentSelection);
					}
				}
				else
				{
					// range on Drag - full columns if it is one column.   
					if (_plateDiagramViewModel.SelectionMode == PlateDiagramSelectionMode.ColumnRange )
					{
						// A click without a drag in ColumnRange mode replaces the selection with
						// just the clicked column.
						_plateDiagramViewModel.ClearSelection();
						_plateDiagramViewModel.SetColumnRange(_anchorWellPoint.ColumnNumber, _anchorWellPoint.ColumnNumber, true);
					}
					else
					{
						_plateDiagramViewModel.Toggle(_anchorWellPoint);
					}
				}
			}
			StopSelecting();
		}
		
		private void StopSelecting()
		{
			_isSelecting = false;
			if (_hasMoved)
			{
				ReleaseMouseCapture();
				_hasMoved = false;
			}
		}
		
		private void UpdateSelection()
		{
			foreach (var wellPoint in _currentSelection)
			{
				_plateDiagramViewModel.Set(wellPoint, true);
			}
		}

		private WellPoint ConvertToWellPoint(Point point, int minColumnOrRow=1 )
		{
			int buttonSize = _plateDiagramViewModel.ButtonSize;
			int columns = _plateDiagramViewModel.ColumnCount;
			int rows = _plateDiagramViewModel.RowCount;
			// Each well's size is the control's extent minus the header button strip, divided by
			// the count and truncated; Portrait swaps which extent is used. Example: width 420,
			// button 20 and 12 columns give wellWidth 33; X = 90 gives x = 70, and 70/33 + 1 ≈
			// 3.1, so column 3. Points past the last well clamp to the count.
			int wellWidth = (int)((ActualWidth - buttonSize) / columns);
			int wellHeight = (int)((ActualHeight - buttonSize) / rows);
			if (_plateDiagramViewModel.Orientation == UIOrientation.Portrait)
			{
				wellWidth = (int)((ActualHeight - buttonSize) / columns);
				wellHeight = (int)((ActualWidth - buttonSize) / rows);
			}
				
			int columnNumber = minColumnOrRow;
			if (point.X > buttonSize)
			{
				var x = point.X - buttonSize;
				columnNumber = System.Math.Min( (int)(x / wellWidth + 1), columns);   // add one for zero based indexing
			}
				
			int rowNumber = minColumnOrRow;
			if (point.Y > buttonSize)
			{
				var y = point.Y - buttonSize;
				rowNumber = System.Math.Min( (int)(y / wellHeight + 1), rows);
			}

			// In column selection mode, any selected row maps to row 1
			if (ColumnSelectionMode && rowNumber > 0)
			{
				rowNumber = 1;
			}
			
			return new WellPoint(columnNumber, rowNumber);	
		}
		
		private void PopulateIsSelected(HashSet<WellPoint> set)
		{
			foreach (var wellPoint in set)
			{
				wellPoint.IsSelected = _plateDiagramViewModel.GetIsSelected(wellPoint);
			}
		}
	}
}
