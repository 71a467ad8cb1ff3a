using System.Collections;
using System.Collections.Generic;
using Taldarix.SonoLab.PlateDiagram;

namespace MethodEditorGUI.Helpers
{
    /// <summary>
    /// Walks every well of a plate in the order PlateDiagramViewModel.Sort numbers the selected ones:
    /// row by row (each row from column 1) or column by column (each column from row 1).
    /// </summary>
    public class WellOrderEnumerator : IEnumerator<WellPoint>
    {
        private readonly int _columnCount;
        private readonly int _rowCount;
        private readonly bool _byColumn;
        private int _index = -1;

        public WellOrderEnumerator(int columnCount, int rowCount, bool byColumn)
        {
            _columnCount = columnCount;
            _rowCount = rowCount;
            _byColumn = byColumn;
        }

        public WellPoint Current => _byColumn
            ? new WellPoint(_index / _rowCount + 1, _index % _rowCount + 1)
            : new WellPoint(_index % _columnCount + 1, _index / _columnCount + 1);

        object IEnumerator.Current => Current;

        public bool MoveNext() => ++_index < _columnCount * _rowCount;

        public void Reset() => _index = -1;

        public void Dispose() { }
    }
}
