/*
 * Code-behind for the instrument rename screen; behavior comes entirely from its XAML and
 * bindings.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for RenameInstrumentView.xaml
    /// </summary>
    public partial class RenameInstrumentView : UserControl
    {
        #region Constructors

        public RenameInstrumentView()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
