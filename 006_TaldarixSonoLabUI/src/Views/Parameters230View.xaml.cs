/*
 * Code-behind for the Parameters230View screen; it only loads its XAML, leaving behavior to
 * bindings.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Views
{
    /// <summary>
    /// Interaction logic for Parameters230View.xaml
    /// </summary>
    public partial class Parameters230View : UserControl
    {
        #region Constructors

        public Parameters230View()
        {
            this.InitializeComponent();
        }

        #endregion

    }
}
