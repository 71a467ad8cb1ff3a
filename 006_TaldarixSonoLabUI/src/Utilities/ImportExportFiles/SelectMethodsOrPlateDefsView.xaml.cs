/*
 * Code-behind for a WPF user control whose whole visual tree comes from its paired markup.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    /// <summary>
    /// Логика взаимодействия для SelectMethodsOrPlateDefsView.xaml
    /// </summary>
    public partial class SelectMethodsOrPlateDefsView : UserControl
    {
        public SelectMethodsOrPlateDefsView()
        {
            // Loads the markup; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
