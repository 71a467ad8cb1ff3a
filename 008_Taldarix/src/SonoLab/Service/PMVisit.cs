/*
 * Holds one maintenance visit's date and notes. Each setter goes through BindableBase.SetProperty,
 * which raises PropertyChanged only when the value actually changes.
 */
using System;
using Prism.Mvvm;

namespace Taldarix.SonoLab.Service
{
    public class PMVisit : BindableBase
    {
        private DateTime _dateTime;
        private string _notes;

        public DateTime Date
        {
            get => _dateTime;
            set => SetProperty(ref _dateTime, value);
        }

        public string Notes
        {
            get => _notes;
            set => SetProperty(ref _notes, value);
        }
    }
}
