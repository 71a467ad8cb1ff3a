using System.Windows;
using MethodEditorGUI.ViewModels;

namespace MethodAndPlateEditor
{
    public partial class MainWindow : Window
    {
        public MainWindow(MethodEditorUserControlViewModel methodEditor, PlateEditorUserControlViewModel plateEditor)
        {
            InitializeComponent();
            MethodEditor.DataContext = methodEditor;
            PlateEditor.DataContext = plateEditor;
        }
    }
}
