/*
 * Adds a fixed duration to the PIP, duty factor and cycles per burst handed to the AFA base
 * niblet.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  public class TreatmentNiblet : AFANiblet
  {
    public float Duration { get; private set; }

    public TreatmentNiblet(float pip, float dutyFactor, uint cyclesPerBurst, float duration, IStep step)
      : base(pip, dutyFactor, cyclesPerBurst, step)
    {
      Duration = duration;
    }
  }
}
