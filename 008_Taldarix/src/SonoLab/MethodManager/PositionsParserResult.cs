/*
 * Pairs a parser status code with the list of holder positions to treat. Both are fixed by the
 * constructor, and the list is stored as given.
 */
using System.Collections.Generic;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    public class PositionsParserResult
    {
        public PositionsParserResult(StatusCode code, List<HolderPosition> positionsToTreat)
        {
            Code = code;
            PositionsToTreat = positionsToTreat;
        }
        public StatusCode Code { get; private set; }
        public List<HolderPosition> PositionsToTreat { get; private set; }
    }
}
