/*
 * Builds three fixed Polyline styles once, when the class is first used: a green checkmark, a red
 * X and a filled yellow triangle. Each style is added to the application's resources under its
 * named key and kept in a static field. Convert then picks one of these shared instances for a
 * binding, based on the bound value. ConvertBack throws, so the converter only works one way.
 */
using System;
using System.Globalization;

using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
	/// <summary>
	/// Returns a status style based on the input value of a nullable bool
	/// </summary>
	public class NullableBoolToStatusStyleConverter : IValueConverter
	{
		/// <summary>
		/// Filled only by the static constructor; Convert hands out these same Style objects, so
		/// every bound Polyline in a given state shares one instance.
		/// </summary>
		private static Style _checkmarkStatusStyle;
		private static Style _errorStatusStyle;
		private static Style _warningStatusStyle;
		private static object _lockObject;

		/// <summary>
		/// Resource keys; ResourceDictionary.Add throws if a key is already present, so these names
		/// must not be used for other application resources.
		/// </summary>
		private const string CHECKMARK_STATUS_STYLE_NAME = "CheckmarkStatusStyle";
		private const string ERROR_STATUS_STYLE_NAME = "ErrorStatusStyle";
		private const string WARNING_STATUS_STYLE_NAME = "WarningStatusStyle";

		/// <summary>
		/// Sets up styles
		/// </summary>
		static NullableBoolToStatusStyleConverter()
		{
			_lockObject = new object();

			// All three styles are built in one delegate, so a step that throws skips every
			// assignment after it in this block.
			ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
			{
				Style checkmarkStatusStyle =
					new Style(typeof(Polyline));

				checkmarkStatusStyle.Setters.Add(
					new Setter(Shape.StrokeProperty, System.Windows.Media.Brushes.Green));

				// A checkmark: a short stroke down from (0,11) to (5,18), then a long stroke up to
				// (14,4), inside a box 14 wide and 18 high.
				PointCollection points =
					new PointCollection()
					{
						new Point(0, 11),
						new Point(5, 18),
						new Point(14, 4)
					};

				checkmarkStatusStyle.Setters.Add(
					new Setter(Polyline.PointsProperty, points));

				checkmarkStatusStyle.Setters.Add(
					new Setter(Shape.StrokeThicknessProperty, 3.0));

				checkmarkStatusStyle.Setters.Add(
					new Setter(Shape.StrokeStartLineCapProperty, PenLineCap.Round));

				checkmarkStatusStyle.Setters.Add(
					new Setter(Shape.StrokeEndLineCapProperty, PenLineCap.Round));

				checkmarkStatusStyle.Setters.Add(
					new Setter(Shape.StrokeLineJoinProperty, PenLineJoin.Round));

				checkmarkStatusStyle.Setters.Add(
					new Setter(Polyline.HorizontalAlignmentProperty, HorizontalAlignment.Left));

				checkmarkStatusStyle.Setters.Add(
					new Setter(Polyline.VerticalAlignmentProperty, VerticalAlignment.Top));

				// Needs Application.Current to exist by the time the converter class is first
				// touched.
				Application.Current.Resources.Add(CHECKMARK_STATUS_STYLE_NAME, checkmarkStatusStyle);
				_checkmarkStatusStyle = checkmarkStatusStyle;


				Style errorStatusStyle =
					new Style(typeof(Polyline));

				errorStatusStyle.Setters.Add(
					new Setter(Shape.StrokeProperty, System.Windows.Media.Brushes.Red));

				// One stroke traces the whole X: diagonal (0,4) to (14,18), back to the centre
				// (7,11), then out to (0,18) and across to (14,4).
				points =
					new PointCollection()
					{
						new Point(0, 4),
						new Point(14, 18),
						new Point(7, 11),
						new Point(0, 18),
						new Point(14, 4)
					};

				errorStatusStyle.Setters.Add(
					new Setter(Polyline.PointsProperty, points));

				errorStatusStyle.Setters.Add(
					new Setter(Shape.StrokeThicknessProperty, 3.0));

				errorStatusStyle.Setters.Add(
					new Setter(Shape.StrokeStartLineCapProperty, PenLineCap.Round));

				errorStatusStyle.Setters.Add(
					new Setter(Shape.StrokeEndLineCapProperty, PenLineCap.Round));

				errorStatusStyle.Setters.Add(
					new Setter(Shape.StrokeLineJoinProperty, PenLineJoin.Round));

				errorStatusStyle.Setters.Add(
					new Setter(Polyline.HorizontalAlignmentProperty, HorizontalAlignment.Left));

				errorStatusStyle.Setters.Add(
					new Setter(Polyline.VerticalAlignmentProperty, VerticalAlignment.Top));

				Application.Current.Resources.Add(ERROR_STATUS_STYLE_NAME, errorStatusStyle);
				_errorStatusStyle = errorStatusStyle;


				Style warningStatusStyle =
					new Style(typeof(Polyline));

				// A yellow-gold color
				object brush = new BrushConverter().ConvertFrom("#FFFFE800");

				// The same brush is used for Stroke and for Fill below, so the triangle is drawn
				// solid in one colour.
				warningStatusStyle.Setters.Add(
					new Setter(Shape.StrokeProperty, brush));

				// An equilateral triangle with side 20 (x from -2 to 18), so its height is 20·√3/2
				// ≈ 17.321 and its apex is at x = 8. The last point repeats the first to close the
				// outline.
				points =
					new PointCollection()
					{
						new Point(18, 17.321),
						new Point(-2, 17.321),
						new Point(8, 0),
						new Point(18, 17.321)
					};

				warningStatusStyle.Setters.Add(
					new Setter(Polyline.PointsProperty, points));

				warningStatusStyle.Setters.Add(
					new Setter(Shape.StrokeThicknessProperty, 1.0));

				warningStatusStyle.Setters.Add(
					new Setter(Shape.FillProperty, brush));

				warningStatusStyle.Setters.Add(
					new Setter(Shape.StrokeStartLineCapProperty, PenLineCap.Round));

				warningStatusStyle.Setters.Add(
					new Setter(Shape.StrokeEndLineCapProperty, PenLineCap.Round));

				warningStatusStyle.Setters.Add(
					new Setter(Shape.StrokeLineJoinProperty, PenLineJoin.Round));

				warningStatusStyle.Setters.Add(
					new Setter(Polyline.HorizontalAlignmentProperty, HorizontalAlignment.Left));

				warningStatusStyle.Setters.Add(
					new Setter(Polyline.VerticalAlignmentProperty, VerticalAlignment.Top));

				Application.Current.Resources.Add(WARNING_STATUS_STYLE_NAME, warningStatusStyle);
				_warningStatusStyle = warningStatusStyle;
			}, true);
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A bool? binds as a boxed bool or as null, so true gives the checkmark, false gives
			// the X, and null or any non-bool value falls through to the warning.
			if(value is bool)
			{
				return ((bool)value == true) ? _checkmarkStatusStyle : _errorStatusStyle;
			}

			// There isn't an option to return an ellipsis, no checkmark or X, but
			// neither of these; a warning will do, so both, none and 'other' get that
			// icon returned
			return _warningStatusStyle;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Status icons are display-only, so converting back is never supported.
			throw new NotImplementedException();
		}
	}
}
