using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  /// <summary>
  /// Steps are disassembled into smaller attainable actions(niblets) for execution
  /// </summary>
  public abstract class Niblet : INiblet
  {
    /// <summary>
    /// Name of sequencing step
    /// </summary>
    public string Name
    {
      get { return GetType().Name; }
    }

    public IStep Step { get; private set; }

    public Niblet(IStep step)
    {
      Step = step;
    }
  }
}
