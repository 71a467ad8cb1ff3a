/*
 * Carries a delay step's duration, plus the settable step instance number from its base class.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  /// <summary>
  /// Delay niblets use the non-numbered base constructor, so StepInstanceNumber stays 0 until it is
  /// assigned.
  /// </summary>
  public class DelayNiblet : StepInstanceNumberNiblet
  {
    public float Duration { get; private set; }

    public DelayNiblet(float duration, IStep methodStep)
      : base(methodStep)
    {
      Duration = duration;
    }
  }
}
