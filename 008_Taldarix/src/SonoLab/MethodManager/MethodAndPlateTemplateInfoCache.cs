/*
 * Adapts the method and plate info cache for method templates. Only method files are watched, not
 * plate definition files. They are read from the templates directory, in a subfolder named after
 * the configured instrument's family.
 */
using Prism.Events;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    public class MethodAndPlateTemplateInfoCache : MethodAndPlateInfoCache, IMethodAndPlateTemplateInfoCache
    {
        protected override bool WatchMethodFiles
        {
            get { return true; }
        }
        protected override bool WatchPlateDefFiles
        {
            get { return false; }
        }

        public MethodAndPlateTemplateInfoCache(
            IEventAggregator eventAggregator)
            : base(eventAggregator)
        {

        }

        protected override string MethodsFolderPath
        {
            get
            {
                return $@"{Common.Standards.Instance.SonoLab10MethodTemplatesDirectory}\{Common.InstrumentConfiguration.Instrument.GetInstrumentFamily()}";
            }
        }
    }
}
