/*
 * Code-behind for the backup screen; the constructor only loads its XAML layout.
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
