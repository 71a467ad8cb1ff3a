/*
 * Code-behind for a plain UserControl that only loads its XAML content.
 */
using System.Windows.Controls;
using MethodEditorGUI.Views.UserControls;

namespace MethodEditorGUI.Views;
public partial class PlateEditorUserControl : UserControl
{
    public PlateEditorUserControl()
    {
        InitializeComponent();
    }
}
