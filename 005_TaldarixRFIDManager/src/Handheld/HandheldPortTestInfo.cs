/*
 * Tracks how often a serial port has been probed for the handheld reader. Comparison orders ports
 * by test count, so the least-tested port sorts first, and equality compares port names without
 * regard to case.
 */
namespace Taldarix.RFIDManager.Handheld
{
  using System;

  public class HandheldPortTestInfo : IEquatable<HandheldPortTestInfo>, IComparable<HandheldPortTestInfo>
  {
    public HandheldPortTestInfo(string portName)
    {
      PortName = portName;
    }

    public int CompareTo(HandheldPortTestInfo otherPort)
    {
      // Returning -1 for null makes this instance sort before a null entry.
      if (otherPort == null)
        return -1;

      return NumTimesTested == otherPort.NumTimesTested ? 0 : NumTimesTested < otherPort.NumTimesTested ? -1 : 1;
    }

    public bool Equals(HandheldPortTestInfo otherPort)
    {
      if (otherPort == null)
        return false;

      // The comparison ignores case, so "com3" and "COM3" count as the same port.
      return otherPort != null && String.Compare(PortName, otherPort.PortName, true) == 0;
    }

    public string PortName { get; private set; }
    public int NumTimesTested { get; set; } = 0;
  }
}
