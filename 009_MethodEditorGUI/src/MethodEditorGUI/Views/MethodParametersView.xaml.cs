/*
 * Code-behind that only loads markup holding an empty grid.
 */
using Taldarix.Common;
using System.Windows.Controls;

namespace MethodEditorGUI.Views
{
	public partial class MethodParametersView : UserControlViewBase
	{
		public MethodParametersView()
		{
			InitializeComponent();
		}
	}
}
