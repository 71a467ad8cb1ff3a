/*
 * Wraps a whole method rather than a step, so its Step is null.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  /// <summary>
  /// Code reading Step from a niblet has to handle this type's null step.
  /// </summary>
  public class MethodNiblet : Niblet
  {
    public IMethod Method { get; private set; }

    public MethodNiblet(IMethod method)
      : base(null)
    {
      Method = method;
    }
  }
}
