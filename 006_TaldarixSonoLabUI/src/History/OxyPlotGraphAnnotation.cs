/*
 * Draws its Text as multiline text at a fixed spot near the top-left corner of the plot area, 50
 * units in from the left edge and 10 down from the top, using the annotation's font and text
 * colour.
 */
using OxyPlot;
using OxyPlot.Annotations;

namespace Taldarix.SonoLab.UI.History
{
    public class OxyPlotGraphAnnotation : Annotation
    {
        public string Text { get; set; } = string.Empty;
        public double X { get; set; } = 0;
        public double Y { get; set; } = 0;

        public OxyPlotGraphAnnotation(string annotationText = "")
        {
            Text = annotationText;
        }

        public override void Render(IRenderContext rc)
        {
            base.Render(rc);
            // Nothing is drawn until the annotation belongs to a plot whose plot area has a
            // non-zero width and height.
            if (PlotModel == null || PlotModel.PlotArea.Width == 0 || PlotModel.PlotArea.Height == 0)
            {
                return;
            }

            OxySize textSize = rc.MeasureText(Text, Font, FontSize, FontWeight);
            double xPos = PlotModel.PlotArea.Left + 50;
            double textTop = PlotModel.PlotArea.Top + 10;

            rc.DrawMultilineText(new ScreenPoint(xPos, textTop), Text, TextColor, Font, FontSize, FontWeight, 12);
        }
    }
}
