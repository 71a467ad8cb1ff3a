using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  /// <summary>
  /// A step number uniquely identifies this instance, so that we can keep track of which actual niblet a signal
  /// is response to.  Niblets for steps that only ever return back a single note don't need this because
  /// it'll only ever be for a particular (unique) niblet instance.  But AFA steps and delays can return back
  /// multiple update notifications (remaining time, for example).  Those classes all derive from this one
  /// (needs to be public so that message classes can reference it in constructors, but we have no desire to)
  /// allow others to construct.
  /// </summary>
  public class StepInstanceNumberNiblet : Niblet
  {
    public int StepInstanceNumber { get; set; }

    public StepInstanceNumberNiblet(IStep methodStep)
      : base(methodStep)
    {
    }

    public StepInstanceNumberNiblet(int stepInstanceNumber, IStep methodStep)
      : base(methodStep)
    {
      StepInstanceNumber = stepInstanceNumber;
    }
  }
}
