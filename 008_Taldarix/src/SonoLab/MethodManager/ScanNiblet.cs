/*
 * Adds a scan's start and end positions, speed, B dither radius, dither speed and direction to the
 * PIP, duty factor and cycles per burst kept by the AFA base niblet.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  public class ScanNiblet : AFANiblet
  {
    public HolderPosition StartPosition { get; private set; }
    public HolderPosition EndPosition { get; private set; }
    public float Speed { get; private set; }

    public float BDitherRadius { get; private set; }
    public float DitherSpeed { get; private set; }
    public ScanDirection Direction { get; private set; }

    /// <summary>
    /// The first three arguments and the step go to the base constructor; the rest are stored here
    /// and never change afterwards.
    /// </summary>
    public ScanNiblet(float pip, float dutyFactor, uint cyclesPerBurst, float speed, float bDitherRadius, float ditherSpeed, HolderPosition start, HolderPosition end, ScanDirection direction, IStep methodStep)
      : base(pip, dutyFactor, cyclesPerBurst, methodStep)
    {
      Speed = speed;
      StartPosition = start;
      EndPosition = end;
      BDitherRadius = bDitherRadius;
      DitherSpeed = ditherSpeed;
      Direction = direction;
    }
  }
}
