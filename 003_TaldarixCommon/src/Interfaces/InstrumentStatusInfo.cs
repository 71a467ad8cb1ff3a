namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// One named value of the instrument status, as IInstrumentStatus.GetCurrentStatus lists them.
    /// </summary>
    public class InstrumentStatusInfo
    {
        public InstrumentStatusInfo(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
