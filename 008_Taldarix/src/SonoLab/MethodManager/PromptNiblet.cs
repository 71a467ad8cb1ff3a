/*
 * Carries a message with its step; the message is stored as given.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  public class PromptNiblet : Niblet
  {
    public string Message { get; private set; }

    public PromptNiblet(string message, IStep methodStep)
      : base(methodStep)
    {
      Message = message;
    }
  }
}
