/*
 * Prism event types for the method editor's event aggregator. They cover added steps, plate and
 * list refreshes, instrument type switches, the method edit lifecycle and deletion, and each
 * carries its own payload type. SelectedInstrumentTypeChanging passes an argument whose Cancel
 * flag subscribers can set.
 */
using Prism.Events;
using System;
using Taldarix.Common.Interfaces;

namespace MethodEditorGUI
{
    public class Events
    {
        public class AddStep : PubSubEvent<string> { }
        
        public class PlateChanged : PubSubEvent<bool> { }
        public class RefreshPlateList : PubSubEvent { }

        public class SelectedInstrumentTypeChanging : PubSubEvent<SelectedInstrumentTypeChangedArg> { }
        public class SelectedInstrumentTypeChanged : PubSubEvent<InstrumentType> { }

        public class MethodEditBegan : PubSubEvent { }
        public class MethodEditSaved : PubSubEvent<String> { }
        public class MethodEditCanceled : PubSubEvent { }

        public class DeletingMethodArg
        {
            public string MethodName { get; set; }
            public bool UsedInSchedule { get; set; }
        }
        public class DeletingMethod : PubSubEvent<DeletingMethodArg> { }
        public class MethodDeleted : PubSubEvent<string> { }
        
        public class RefreshMethodList : PubSubEvent { }

        public class SelectedMethodPlateChanged : PubSubEvent<String> { }
    }

    public class SelectedInstrumentTypeChangedArg
    {
        public InstrumentType InstrumentType { get; private set; }

        private bool _cancel = false;
        public bool Cancel
        {
            get
            {
                return _cancel;
            }
            set
            {
                // Cancel latches once it is set to true, and later assignments of false are
                // ignored, so one handler cannot undo another handler's cancel.
                if (value == true) _cancel = true;
            }
        }

        public SelectedInstrumentTypeChangedArg(InstrumentType instrumentType)
        {
            this.InstrumentType = instrumentType;
        }
    }
}
