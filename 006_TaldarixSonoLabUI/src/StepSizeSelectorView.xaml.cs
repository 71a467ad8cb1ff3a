/*
 * Code-behind for the step size selector view, which only builds its layout from the XAML.
 */
using System.Windows.Controls;

namespace Taldarix.SonoLab.UI
{
	/// <summary>
	/// Interaction logic for StepSizeSelectorView.xaml
	/// </summary>
	public partial class StepSizeSelectorView : UserControl
	{
		public StepSizeSelectorView()
		{
			InitializeComponent();
		}
	}
}
