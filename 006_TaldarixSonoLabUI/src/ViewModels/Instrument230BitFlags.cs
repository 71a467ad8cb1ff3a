using Taldarix.Common;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class Instrument230BitFlags : Prism.Mvvm.BindableBase
    {
        private string _name;
        private ulong _id;
        private bool _value;

        public string Name
        {
            get => _name;
            set 
            {
                if (_name != value)
                {
                    SetProperty(ref _name, value); // Sends Notification to change only if value is different
                }
            }
        }

        public ulong ID
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    SetProperty(ref _id, value); // Sends Notification to change only if value is different
                }
            }
        }

        public bool Value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    SetProperty(ref _value, value); // Sends Notification to change only if value is different
                }
            }
        }

        public Instrument230BitFlags(string name, ulong id, bool value = false)
        {
            Name = name;
            ID = id;
            Value = value;
        }
    }
}
