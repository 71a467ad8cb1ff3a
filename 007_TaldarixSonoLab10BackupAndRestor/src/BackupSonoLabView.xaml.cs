/*
 * Code-behind for the backup screen; the constructor only loads its XAML layout, an empty grid.
 */
namespace Taldarix.SonoLab10BackupAndRestore
{
    /// <summary>
    /// Interaction logic for BackupSonoLabView.xaml
    /// </summary>
    public partial class BackupSonoLabView
    {
        public BackupSonoLabView()
        {
            this.InitializeComponent();
        }
    }
}
