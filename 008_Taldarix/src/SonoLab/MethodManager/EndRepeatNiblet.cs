/*
 * Pairs a step with a read-only integer Iteration, fixed at construction.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  public class EndRepeatNiblet : Niblet
  {
    public int Iteration { get; private set; }

    public EndRepeatNiblet(int iteration, IStep step)
      : base(step)
    {
      Iteration = iteration;
    }
  }
}
