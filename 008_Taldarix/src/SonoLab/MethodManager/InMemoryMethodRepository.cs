/*
 * Stores methods in memory in a dictionary keyed by method name, with letter case ignored. Save
 * attaches the method's holder from the holder repository and validates the method before storing
 * it. GetMethod attaches the holder again on every lookup, so a holder saved later is picked up,
 * and it returns the stored validation result. Deleting a method publishes MethodDeleted,
 * archiving does nothing, and every method is reported as current and not archived.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.SonoLab.MethodManager
{
    public class InMemoryMethodRepository : MethodRepository
    {
        public InMemoryMethodRepository(IEventAggregator eventAggregator, IHolderRepository holderRepository, ICurrentUserManager currentUserManager, IMethodAndPlateInfoCache methodAndPlateInfoCache) :
            base (eventAggregator, holderRepository, currentUserManager, methodAndPlateInfoCache)
        {
        }

        private Dictionary<string, IMethod> _dictionary = new Dictionary<string, IMethod>(StringComparer.OrdinalIgnoreCase);


        public override List<string> GetMethodNames()
        {
            return _dictionary.Keys.ToList();
        }

        public override MethodValidationResult GetMethod(string methodName, out IMethod method, bool revalidateIfCached = false)
        {
            // On a hit the holder is fetched again with the caller's revalidate flag and attached.
            // The result returned is the one computed at save time and is not recomputed. A miss
            // returns MissingMethodFile and leaves method null.
            if (_dictionary.TryGetValue(methodName, out method))
            {
                _holderRepository.GetHolder(method.HolderName, out IHolder holder, revalidateIfCached);
                method.Holder = holder;
                return method.MethodValidationResult;
            }
            else
                return MethodValidationResult.MissingMethodFile;
        }

        public override void DeleteMethod(string methodName)
        {
            // The event is published only when a method is actually removed, so deleting an
            // unknown name raises nothing.
            if (Exists(methodName))
            {
                _dictionary.Remove(methodName);
                _eventAggregator.GetEvent<MethodDeleted>().Publish(methodName);
            }        
        }
        public override void ArchiveMethod(string methodName, bool archiveAsCopy = false)
        {
            
        }
        public override bool IsMethodArchived(string methodName)
        {
            return false;
        }

        protected override void Save(Method method)
        {
            // The holder is attached before ValidateMethod runs, so validation sees the holder as
            // it is now. If no holder has that name, the holder is null.
            _holderRepository.GetHolder(method.HolderName, out IHolder holder);
            method.Holder = holder;
            method.MethodValidationResult = MethodValidation.ValidateMethod(method, true);
            // Saving a name that already exists, in any letter case, replaces the earlier method.
            _dictionary[method.Name] = method;
        }

        public override bool Exists(string methodName)
        {
            return _dictionary.ContainsKey(methodName);
        }

        public override bool IsCurrent(IMethod method)
        {
            return true;
        }
    }
}
