/*
 * Carries nothing but its step; its Name yields the class name.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  public class EndProcessNiblet : Niblet
  {
    public EndProcessNiblet(IStep step)
      : base(step)
    {
    }
  }
}
