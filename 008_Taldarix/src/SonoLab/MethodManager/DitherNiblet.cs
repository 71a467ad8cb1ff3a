/*
 * Holds one read-only Start flag alongside the step it was built from.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  public class DitherNiblet : Niblet
  {
    public bool Start { get; private set; }

    public DitherNiblet(bool start, IStep step)
      : base(step)
    {
      Start = start;
    }
  }
}
