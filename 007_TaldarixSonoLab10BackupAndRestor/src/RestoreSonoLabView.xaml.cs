/*
 * Code-behind for the restore screen, whose XAML layout holds one progress bar, pbStatus.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab10BackupAndRestore
{
    /// <summary>
    /// Interaction logic for RestoreSonoLabView.xaml
    /// </summary>
    public partial class RestoreSonoLabView : UserControl
    {
        public RestoreSonoLabView()
        {
           // Until this runs, the pbStatus field stays null.
           this.InitializeComponent();
        }
    }
}
