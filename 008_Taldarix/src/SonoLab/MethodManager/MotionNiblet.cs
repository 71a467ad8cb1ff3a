/*
 * Pairs a holder position with its step; both stay fixed once constructed.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  public class MotionNiblet : Niblet
  {
    public HolderPosition Position { get; private set; }

    public MotionNiblet(HolderPosition position, IStep methodStep)
      : base(methodStep)
    {
      Position = position;
    }
  }
}
