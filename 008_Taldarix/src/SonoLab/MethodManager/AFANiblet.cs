using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
  /// <summary>
  /// Adaptive Focus Acoustic steps (treatment and scan) niblets extend from this class.
  /// </summary>
  public class AFANiblet : StepInstanceNumberNiblet
  {
    public float PIP { get; private set; }
    public float DF { get; private set; }
    public uint CPB { get; private set; }

    public AFANiblet(float pip, float dutyFactor, uint cyclesPerBurst, IStep methodStep)
      : base(methodStep)
    {
      PIP = pip;
      DF = dutyFactor;
      CPB = cyclesPerBurst;
    }
  }
}
