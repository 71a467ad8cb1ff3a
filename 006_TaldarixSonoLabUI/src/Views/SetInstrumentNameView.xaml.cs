/*
 * Code-behind for the instrument naming screen; all behavior lives in the XAML and its bindings.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for SetInstrumentNameView.xaml
    /// </summary>
    public partial class SetInstrumentNameView : UserControl
    {
        #region Constructors

        public SetInstrumentNameView()
        {
            // Builds the XAML-defined element tree; without it the control shows nothing.
            this.InitializeComponent();
        }

        #endregion
    }
}
