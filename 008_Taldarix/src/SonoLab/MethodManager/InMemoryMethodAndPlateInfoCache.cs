/*
 * Answers method and plate-definition queries from the in-memory repositories instead of parsing
 * files. Both repository properties must be assigned before ParseMethod or ParsePlateDefinition
 * runs, because each one calls its repository directly. Each parser copies fields from the stored
 * object into its out values and returns true, or leaves the defaults and returns false.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Prism.Events;

namespace Taldarix.SonoLab.MethodManager
{
    public class InMemoryMethodAndPlateInfoCache : MethodAndPlateInfoCache
    {
        public InMemoryMethodAndPlateInfoCache(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        public IMethodRepository MethodRepository { get; set; }
        public IHolderRepository HolderRepository { get; set; }
        protected override bool WatchMethodFiles => true;

        protected override bool WatchPlateDefFiles => false;

        public override bool ParseMethod(string methodName, bool parseAll, out InstrumentType instrumentType, out string holderName, out string creationNotes)
        {
            // parseAll is ignored. The out values start as INVALID and null, so these are what the
            // caller gets when no method is found.
            instrumentType = InstrumentType.INVALID;
            holderName = null;
            creationNotes = null;
            // The validation result from GetMethod is discarded; only whether a method came back
            // matters here.
            MethodRepository.GetMethod(methodName, out var method);
            if (method != null)
            {
                instrumentType = method.Instrument;
                holderName = method.HolderName;
                creationNotes = method.CreationNotes;
                return true;
            }
            return false;
        }

        protected override bool ParsePlateDefinition(string plateDefinitionName, out int consumablePartNumber, out InstrumentPlateFamily instrumentPlateFamily, bool parseAll)
        {
            // -1 and Unknown are the values returned when no holder of that name is stored.
            consumablePartNumber = -1;
            instrumentPlateFamily = InstrumentPlateFamily.Unknown;

            HolderRepository.GetHolder(plateDefinitionName, out var holder);
            if (holder != null)
            {
                // The holder is read as a Plate to reach its consumable part number and plate
                // family.
                var plate = (Plate)holder;
                consumablePartNumber = plate.ConsumablePartNumber;
                instrumentPlateFamily = plate.InstrumentPlateFamily;
                return true;
            }
            return false;
        }
    }
}
