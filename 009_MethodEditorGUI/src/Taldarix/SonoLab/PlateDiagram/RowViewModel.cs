/*
 * Row header for the plate diagram: it shows a letter label for its row number, reads rotation and
 * button size live from the owning diagram, and on command asks the diagram to toggle that row's
 * selection, but only while the diagram allows UI selection.
 */
using Prism.Commands;
using Taldarix.Common;

namespace Taldarix.SonoLab.PlateDiagram
{
    public class RowViewModel : ViewModelBase
    {
        private PlateDiagramViewModel _plateDiagramViewModel;

        public string Label { get; private set; }

        private int _rowNumber;
        public int RowNumber
        {
            get { return _rowNumber; }
            set
            {
                SetProperty<int>(ref _rowNumber, value);
                // Runs after the field is updated, so the label follows the new number; adding 64
                // maps row 1 to 'A' and row 2 to 'B'.
                Label = System.Convert.ToChar(this.RowNumber + 64).ToString();
            }
        }

        public double RotateAngle
        {
            get { return _plateDiagramViewModel.RotateAngle; }
        }

        public int ButtonSize
        {
            get { return _plateDiagramViewModel.ButtonSize; }
        }

        public DelegateCommand RowCommand { get; private set; }

        public RowViewModel(PlateDiagramViewModel plateDiagramViewModel)
        {
            _plateDiagramViewModel = plateDiagramViewModel;

            this.RowCommand = new DelegateCommand(HandleToggleRow);
        }

        private void HandleToggleRow()
        {
            if (_plateDiagramViewModel.AllowUISelection)
            {
                _plateDiagramViewModel.ToggleRow(this.RowNumber);
            }
        }
    }
}
