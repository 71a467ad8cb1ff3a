/*
 * Event arguments carrying a list of holder positions, stored as the same list reference passed
 * in.
 */
using System;
using System.Collections.Generic;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
  public class SampleLocationsEventArgs : EventArgs
  {
    public SampleLocationsEventArgs(List<HolderPosition> positions)
    {
      Positions = positions;
    }

    public List<HolderPosition> Positions { get; }
  }
}
