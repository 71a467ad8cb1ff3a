using System.Collections.Generic;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.PlateDiagram;
using Prism.Commands;

namespace MethodEditorGUI.ViewModels
{
    /// <summary>
    /// The sample position dialog of a process step: a plate diagram of the plate's columns and rows
    /// on which wells are picked one by one; the picking order is the order of the positions returned.
    /// </summary>
    public class PlatePositionSelectorViewModel : DialogViewModelBase
    {
        public PlateDiagramViewModel PlateDiagramViewModel { get; private set; }

        public DelegateCommand OkCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public PlatePositionSelectorViewModel(int numberOfColumns, int numberOfRows, IEnumerable<HolderPosition> holderPositions, bool is384, bool is1536)
        {
            PlateDiagramViewModel = new PlateDiagramViewModel();
            PlateDiagramViewModel.Initialize(numberOfColumns, numberOfRows, UIOrientation.Landscape, PlateDiagramSelectionMode.Wells, true, is384, is1536);
            PlateDiagramViewModel.SetWells(holderPositions);
            OkCommand = new DelegateCommand(Ok);
            CancelCommand = new DelegateCommand(Cancel);
        }

        public IEnumerable<HolderPosition> GetHolderPositions()
        {
            return PlateDiagramViewModel.GetSelectedWells();
        }

        private void Ok()
        {
            DialogResult = true;
            RequestClose();
        }
    }
}
