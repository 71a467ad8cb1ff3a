/*
 * Step whose AIP parameter is derived from PIP scaled by the DF percentage.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public abstract class AFAStep : Step, IAFAStep
    {
        [Parameter("AFA.PIP")]
        public float PIP { get; set; }

        [Parameter("AFA.DF")]
        public uint DF { get; set; }    // in %

        [Parameter("AFA.CPB")]
        public uint CPB { get; set; }

        /// <summary>
        /// For example PIP 200 with DF 50 gives AIP 200 * 50 / 100 = 100.
        /// </summary>
        [Parameter("AFA.AIP")]
        public float AIP => PIP * DF / 100;
    }
}
