/*
 * Immutable holder for three manual-fill thresholds set once in the constructor; the class does
 * not check their units or their relative order.
 */
namespace Taldarix.Common
{
	public class ManualFillRequirements
	{
		public double FillSatisfiedLevel { get; private set; }
		public double FillSatisfiedMilliliters { get; private set; }
		public double TooMuchWaterLevel { get; private set; }

		public ManualFillRequirements(double fillSatisfiedLevel, double fillSatisfiedMilliliters, double tooMuchWaterLevel)
		{
			FillSatisfiedLevel = fillSatisfiedLevel;
			FillSatisfiedMilliliters = fillSatisfiedMilliliters;
			TooMuchWaterLevel = tooMuchWaterLevel;
		}

	}
}
