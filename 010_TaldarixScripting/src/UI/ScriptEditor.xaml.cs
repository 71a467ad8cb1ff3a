/*
 * Code-behind for the script editor view, whose XAML holds a tab control above a status text
 * block; the constructor only loads that layout.
 */
using System.Windows;
using System.Windows.Controls;
using Taldarix.Common;
using Prism.Events;

namespace Taldarix.Scripting.UI
{
    public partial class ScriptEditor
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public ScriptEditor()
        {
            InitializeComponent();
        }

    }
}
