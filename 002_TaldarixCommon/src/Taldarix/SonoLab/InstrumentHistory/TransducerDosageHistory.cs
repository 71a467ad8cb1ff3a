/*
 * Holds a transducer serial number with its total dose and total duration, all set once in the
 * constructor; the private setters raise no BindableBase change notifications.
 */
using Prism.Mvvm;
namespace Taldarix.SonoLab.InstrumentHistory
{
    public class TransducerDosageHistory : BindableBase
    {
        public TransducerDosageHistory(string serialNumber, double dosage, double duration)
        {
            SerialNumber = serialNumber;
            TotalDose = dosage;
            TotalDuration = duration;
        }

        public string SerialNumber { get; private set; }
        public double TotalDose { get; private set; }
        public double TotalDuration { get; private set; }
    }
}
