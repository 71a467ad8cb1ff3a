/*
 * Code-behind for the import step that resolves name collisions; the constructor just builds the
 * controls its markup declares.
 */
using Taldarix.Common;
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    /// <summary>
    /// Interaction logic for ResolveCollisionsView.xaml
    /// </summary>
    public partial class ResolveCollisionsView : UserControl
    {
        public ResolveCollisionsView() => InitializeComponent();
    }
}
