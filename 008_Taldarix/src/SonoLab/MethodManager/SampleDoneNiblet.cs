/*
 * Pairs a step with a holder position; it has the same shape as MotionNiblet, but Name reports
 * this type.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  public class SampleDoneNiblet : Niblet
  {
    public HolderPosition Position { get; private set; }

    public SampleDoneNiblet(HolderPosition position, IStep methodStep)
      : base(methodStep)
    {
      Position = position;
    }
  }
}
