/*
 * One well of the plate diagram. It wraps a WellPoint that holds its column, row and selected
 * flag. It also mirrors display settings from the owning diagram view model: the column selection
 * mode, the one, four or sixteen well rendering, the rotation and whether sequence numbers are
 * shown. These are read live on every get and are not copied. The previous and next properties are
 * settable references to other wells.
 */
using Taldarix.Common;

namespace Taldarix.SonoLab.PlateDiagram
{
    public class WellViewModel : ViewModelBase
    {   
        private PlateDiagramViewModel _plateDiagramViewModel;

        public bool IsColumnMode
        {
            get
            {
                return _plateDiagramViewModel.SelectionMode == PlateDiagramSelectionMode.Columns ||
                       _plateDiagramViewModel.SelectionMode == PlateDiagramSelectionMode.ColumnRange;
            }
        }

        public bool RenderOneWell
        {
            get { return _plateDiagramViewModel.RenderOneWell; }
        }

        public bool RenderFourWells
        {
            get { return _plateDiagramViewModel.RenderFourWells; }
        }

        public bool RenderSixteenWells
        {
            get { return _plateDiagramViewModel.RenderSixteenWells; }
        }

        public double RotateAngle
        {
            get { return _plateDiagramViewModel.RotateAngle; }
        }

        public WellPoint WellPoint { get; private set; }

        /// <summary>
        /// Selection is stored in the WellPoint, not in a field here. A real change also
        /// re-announces DisplaySequenceNumber, because that flag depends on selection.
        /// </summary>
        public bool IsSelected
        {
            get { return this.WellPoint.IsSelected; }
            set 
            {
                if (this.WellPoint.IsSelected != value)
                {
                    this.WellPoint.IsSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                    RaisePropertyChanged(nameof(DisplaySequenceNumber));
                }
            }
        }

        private int _sequenceNumber;
        public int SequenceNumber
        {
            get { return _sequenceNumber; }
            set
            {
                // SetProperty returns true only when the value actually changed, so the dependent
                // display flag is re-announced only then.
                if (SetProperty<int>(ref _sequenceNumber, value))
                {
                    RaisePropertyChanged(nameof(DisplaySequenceNumber));
                }
            }
        }

        /// <summary>
        /// True only when the diagram shows numbers, the well is selected and its sequence number
        /// is non-zero, so a well numbered 0 never displays one.
        /// </summary>
        public bool DisplaySequenceNumber => _plateDiagramViewModel.DisplaySequenceNumbers &&
                                             this.IsSelected &&
                                             this.SequenceNumber != 0;

        public WellViewModel PreviousWellViewModel { get; set; }

        public WellViewModel NextWellViewModel { get; set; }

        public WellViewModel(PlateDiagramViewModel plateDiagramViewModel,
                             int columnNumber,
                             int rowNumber)
        {
            _plateDiagramViewModel = plateDiagramViewModel;

            // Every well starts unselected.
            WellPoint = new WellPoint(columnNumber, rowNumber, false);
        }

        public override string ToString()
        {
            return $"{WellPoint.GetHolderPosition()}, SequenceNumber={SequenceNumber}, IsSelected={IsSelected}";
        }
    }
}
