/*
 * Code-behind for the rename view; the constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Taldarix.Scripting.UI
{

    public partial class RenameView
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public RenameView()
        {
            InitializeComponent();
        }

    }
}
