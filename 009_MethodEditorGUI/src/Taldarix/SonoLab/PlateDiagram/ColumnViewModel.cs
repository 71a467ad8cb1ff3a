/*
 * Holds one plate column's wells and changes their selection through the owning plate diagram view
 * model, which keeps the well sequence numbers and publishes the plate-changed notice. The
 * constructor makes one WellViewModel per row, numbered from 1 to the plate's RowCount, so row N
 * sits at index N-1 in WellViewModels. Rotation, row count and button size are read live from the
 * owner rather than stored.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Taldarix.Common;

namespace Taldarix.SonoLab.PlateDiagram
{
    public class ColumnViewModel : ViewModelBase
    {
        private PlateDiagramViewModel _plateDiagramViewModel;

        public int ColumnNumber { get; private set; }
        public string Label { get; private set; }
        public ObservableCollection<WellViewModel> WellViewModels { get; private set; }
        
        public double RotateAngle => _plateDiagramViewModel.RotateAngle;
        public int RowCount => _plateDiagramViewModel.RowCount;
        public int ButtonSize => _plateDiagramViewModel.ButtonSize;
        public Prism.Commands.DelegateCommand ColumnCommand { get; private set; }
        
        public ColumnViewModel(PlateDiagramViewModel plateDiagramViewModel, int columnNumber)
        {
            _plateDiagramViewModel = plateDiagramViewModel;
            this.ColumnNumber = columnNumber;
            this.Label = this.ColumnNumber.ToString();
            WellViewModels = new ObservableCollection<WellViewModel>();
            for (int rowNumber = 1; rowNumber <= _plateDiagramViewModel.RowCount; rowNumber++)
            {
                WellViewModels.Add(new WellViewModel(this._plateDiagramViewModel, this.ColumnNumber, rowNumber));
            }
            
            ColumnCommand = new Prism.Commands.DelegateCommand(HandleToggleColumn);
        }
		
        public void ToggleColumn()
        {
	        if (_plateDiagramViewModel.AllowToggle && _plateDiagramViewModel.AllowUISelection)
	        {
		        // If every well is selected the toggle clears the column, otherwise it fills it.
		        // With 8 wells of which 3 are selected, newValue is true and only the 5 unselected
		        // wells change. Only changed wells go through SetSelectionAndSequenceNumber, and
		        // the change is published once afterwards.
		        bool allSelected = WellViewModels.All(wvm => wvm.IsSelected);
		        bool newValue = !allSelected;
		        foreach (var wvm in WellViewModels)
		        {
			        if( wvm.IsSelected != newValue )
			        { 
				        _plateDiagramViewModel.SetSelectionAndSequenceNumber(wvm, newValue);
			        }
		        }
		        _plateDiagramViewModel.PublishPlateDiagramChanged();
	        }
        }

        public void ToggleWell(int rowNumber)
        {
	        // Unlike ToggleColumn, this does not check AllowToggle or AllowUISelection; rowNumber
	        // is 1-based.
	        var wellViewModel = WellViewModels[rowNumber-1];
	        bool newValue = !wellViewModel.IsSelected;
	        _plateDiagramViewModel.SetSelectionAndSequenceNumber(wellViewModel, newValue);
	        _plateDiagramViewModel.PublishPlateDiagramChanged();
        }
        
        public void SetColumn(bool value)
        {
	        bool atLeastOne = false;
	        foreach (var wvm in WellViewModels)
	        {
		        if (wvm.IsSelected != value)
		        {
			        _plateDiagramViewModel.SetSelectionAndSequenceNumber(wvm, value);
			        atLeastOne = true;
		        }
	        }
	        // Publishes only when some well actually changed, so setting a column to its current
	        // state raises no notice.
	        if (atLeastOne)
	        {
		        _plateDiagramViewModel.PublishPlateDiagramChanged();
	        }
        }

        public WellViewModel SetWell(int rowNumber, bool value)
        {
	        var wellViewModel = WellViewModels[rowNumber-1];
	        if (wellViewModel.IsSelected != value)
	        {
		        // Sets IsSelected directly rather than through SetSelectionAndSequenceNumber, so
		        // sequence numbers are left as they are; the well is returned to the caller.
		        wellViewModel.IsSelected = value;
		        _plateDiagramViewModel.PublishPlateDiagramChanged();
	        }
	        return wellViewModel;
        }

        public bool GetIsSelected(int rowNumber) => WellViewModels[rowNumber - 1].IsSelected;
		
        private void HandleToggleColumn()
        {
	        ToggleColumn();
        }
    }
}
