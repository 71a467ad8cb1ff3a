/*
 * A composite step that also carries a settable list of sample locations.
 */
using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public interface IProcessStep : ICompositeStep, IStep
    {
        List<HolderInfo> SampleLocations { get; set; }
    }
}
