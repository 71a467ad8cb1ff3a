/*
 * Holds three dither radii, a dither speed and a pause duration for a step, all fixed at
 * construction.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  public class ProcessNiblet : Niblet
  {
    public float DitherRadiusOne { get; private set; }
    public float DitherRadiusTwo { get; private set; }
    public float DitherRadiusThree { get; private set; }
    public float DitherSpeed { get; private set; }
    public uint DitherPauseDuration { get; private set; }

    /// <summary>
    /// Needs a positive speed and at least one positive radius: speed 2 with radii 0, 0 and 1.5
    /// gives true, while speed 0 gives false whatever the radii.
    /// </summary>
    public bool HasDithering
    {
      get { return DitherSpeed > 0 && ((DitherRadiusOne > 0) || (DitherRadiusTwo > 0) || (DitherRadiusThree > 0)); }
    }

    public ProcessNiblet(float ditherRadiusOne, float ditherRadiusTwo, float ditherRadiusThree, float ditherSpeed, uint ditherPauseDuration, IStep methodStep)
      : base(methodStep)
    {
      DitherRadiusOne = ditherRadiusOne;
      DitherRadiusTwo = ditherRadiusTwo;
      DitherRadiusThree = ditherRadiusThree;
      DitherSpeed = ditherSpeed;
      DitherPauseDuration = ditherPauseDuration;
    }
  }
}
