/*
 * Loads the markup for five text boxes: X, Y and Z radius, speed and pause duration.
 */
using Taldarix.Common;

namespace MethodEditorGUI.Views
{
	/// <summary>
	/// Interaction logic for DitherParametersView.xaml
	/// </summary>
	public partial class DitherParametersView : UserControlViewBase
	{
		public DitherParametersView()
		{
			InitializeComponent();
		}
	}
}
