using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Taldarix.Common
{
	/// <summary>
	/// A rocker switch with selectable On and Off text
	/// </summary>
	public class ReactiveToggleButton : ToggleButton
	{
		public static readonly DependencyProperty PreventToggleProperty =
			DependencyProperty.Register("PreventToggle", typeof(bool), typeof(ReactiveToggleButton),
				new PropertyMetadata(false));

		public static readonly DependencyProperty OnTextProperty =
			DependencyProperty.Register("OnText", typeof(string), typeof(ReactiveToggleButton),
				new PropertyMetadata("On"));

		public static readonly DependencyProperty OffTextProperty =
			DependencyProperty.Register("OffText", typeof(string), typeof(ReactiveToggleButton),
				new PropertyMetadata("Off"));

		/// <summary>
		/// When set to TRUE, the button toggle (i.e. "pushed" or "unpushed" state) is prevented
		/// </summary>
		public bool PreventToggle
		{
			get { return (bool)GetValue(PreventToggleProperty); }
			set { SetValue(PreventToggleProperty, value); }
		}

		/// <summary>
		/// Text to be displayed when the ON button has been pushed
		/// </summary>
		public string OnText
		{
			get { return (string)GetValue(OnTextProperty); }
			set { SetValue(OnTextProperty, value); }
		}

		/// <summary>
		/// Text to be displayed when the OFF button is pushed
		/// </summary>
		public string OffText
		{
			get { return (string)GetValue(OffTextProperty); }
			set { SetValue(OffTextProperty, value); }
		}

		protected override void OnToggle()
		{
			if (!PreventToggle)
			{
				base.OnToggle();
			}
		}
	}
}
