// Stand-in for Ookii.Dialogs.Wpf's VistaFolderBrowserDialog (the package is not served by NuGet here):
// the members SonoLab calls, handed on to WPF's own folder dialog.
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public string SelectedPath { get; set; }

        public bool? ShowDialog()
        {
            var dlg = new OpenFolderDialog { InitialDirectory = SelectedPath };
            bool? result = dlg.ShowDialog();
            if (result == true)
                SelectedPath = dlg.FolderName;
            return result;
        }
    }
}
