/*
 * Pairs a step with a read-only integer Iteration, shaped like EndRepeatNiblet.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  public class RepeatNiblet : Niblet
  {
    public int Iteration { get; private set; }

    public RepeatNiblet(int iteration, IStep step)
      : base(step)
    {
      Iteration = iteration;
    }
  }
}
