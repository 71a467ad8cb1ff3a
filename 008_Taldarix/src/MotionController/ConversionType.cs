/*
 * Lists three conversion kinds: distance, speed, and one shared kind for acceleration or
 * deceleration.
 */
namespace Taldarix.MotionController
{
  public enum ConversionType
  {
      Distance,
      Speed,
      AccelOrDecel,
  }
}
