/*
 * Loads the markup-defined content of the barcode scanning control and adds no logic of its own in
 * code.
 */
namespace Taldarix.SonoLab.UI.Views
{
    using Taldarix.Common;
    using Taldarix.SonoLab.UI.ViewModels;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ScanBarcodeView.xaml
    /// </summary>
    public partial class ScanBarcodeView : UserControlViewBase
    {
        public ScanBarcodeView()
        {
            // Builds the elements declared in the markup, so they exist before the control is
            // shown.
            InitializeComponent();
        }
    }
}
