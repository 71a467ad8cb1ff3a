/*
 * Defines Prism PubSubEvent types for the event aggregator. The tab-validity events carry the tab
 * concerned and a flag saying whether it is valid, and the remaining events are plain signals with
 * no payload.
 */
using Prism.Events;

namespace Taldarix.SonoLab.UI
{
    public class UIEvents
    {
        public class SonoLabTabValidChanged: PubSubEvent<SonoLabTabValidChangedArg> { }
        public class ClusterManagerTabValidChanged: PubSubEvent<ClusterManagerTabValidChangedArg> { }

        public class SonoLabTabValidChangedArg
        {
            public SonoLabTabs Tab { get; set; }
            public bool IsValid { get; set; }
        }

        public class ClusterManagerTabValidChangedArg
        {
            public ClusterManagerTabs Tab { get; set; }
            public bool IsValid { get; set; }
        }

        public class UIVisible : PubSubEvent { }
        public class ViewModelsCreated : PubSubEvent { }
        public class MethodAndPlateListRefreshed : PubSubEvent { }
    }
}
