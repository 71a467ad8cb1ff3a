/*
 * Detail view for a delay step in a method's history, built on MeasuredStepDetailViewModel, which
 * supplies the step details and the power and temperature point lists. Adds a fixed label, the
 * step's duration and chart colours. Each series is drawn in red when it has at most one point and
 * in blue tones otherwise.
 */
namespace Taldarix.SonoLab.UI.History
{
	using OxyPlot;

	using Taldarix.Common;
	using Taldarix.Common.Interfaces;
	using Taldarix.SonoLab.History;

	using System;
	using System.Linq;

	public class DelayStepDetailViewModel : MeasuredStepDetailViewModel
    {
        public DelayStepDetailViewModel(IStepDetail detail, IPowerDisplayManager powerDisplayManager, float acousticEfficiency)
         :  base(detail, powerDisplayManager, acousticEfficiency)
        {
           
        }

		#region --  Public properties  ----------------------------------------
		///////////////////////////////////////////////////////////////////////////

        public override string DisplayText
        {
            get => "Delay";
        }

        public float DurationInSeconds
        {
            get
            {
                // Gives 0 when the step is not a DelayStep, since the as cast yields null and the
                // null-coalescing falls back.
                return (StepDetails.MethodStep as DelayStep)?.Duration ?? 0f;
            }
        }

		public OxyColor PowerLineColor
		{
			get
			{
				// Zero or one point turns both power colours red; two or more give a blue line
				// over a light blue area. The temperature colours below follow the same rule for
				// their own list.
				if (PowerPoints.Count <= 1)
				{
					return OxyColorFromKnownColor("Red");
				}
                
                return OxyColorFromKnownColor("Blue");
			}
		}

		public OxyColor PowerAreaColor
		{
			get
			{
				if (PowerPoints.Count <= 1)
				{
					return OxyColorFromKnownColor("Red");
				}
                
                return OxyColorFromKnownColor("LightBlue");
			}
		}

		public OxyColor TemperatureLineColor
		{
			get
			{
				if (TemperaturePoints.Count <= 1)
				{
					return OxyColorFromKnownColor("Red");
				}
                
                return OxyColorFromKnownColor("Blue");
			}
		}

		public OxyColor TemperatureAreaColor
		{
			get
			{
				if (TemperaturePoints.Count <= 1)
				{
					return OxyColorFromKnownColor("Red");
				}
                
                return OxyColorFromKnownColor("LightBlue");
			}
		}
        /////  public properties /// 
        #endregion  public properties  
    }
}
