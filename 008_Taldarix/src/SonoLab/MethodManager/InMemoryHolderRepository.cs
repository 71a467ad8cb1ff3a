/*
 * Keeps holders in memory, keyed by plate name with letter case ignored, in place of file storage.
 * Save validates each plate before storing it, and GetHolder and HolderExists only look up that
 * key.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace Taldarix.SonoLab.MethodManager
{
    public class InMemoryHolderRepository : HolderRepository
    {
        public InMemoryHolderRepository(IMethodAndPlateInfoCache methodAndPlateInfoCache) : base(methodAndPlateInfoCache)
        {            
        }

        private Dictionary<string, IHolder> _dictionary = new Dictionary<string, IHolder>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The argument is matched only as a dictionary key, so it finds something only if a plate
        /// was saved under that name; revalidateIfCached is ignored. A miss returns
        /// MissingPlateFile and leaves holder null.
        /// </summary>
        public override MethodValidationResult GetHolder(string holderNameOrPath, out IHolder holder, bool revalidateIfCached = false)
        {
            if (_dictionary.TryGetValue(holderNameOrPath, out holder))
                return MethodValidationResult.NoError;
            else
                return MethodValidationResult.MissingPlateFile;
        }

        public override bool HolderExists(string holderName)
        {
            return _dictionary.ContainsKey(holderName);
        }
        protected override void Save(Plate plate)
        {
            // The validation result is stored on the plate, so later lookups return it without
            // checking again. Saving a name that already exists replaces the earlier plate.
            plate.ValidationResult = MethodValidation.ValidatePlate(plate);
            _dictionary[plate.Name] = plate;
        }
    }
}
