namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The result of initializing the instrument, with the message to show the user.
    /// </summary>
    public class InitInstrumentResult
    {
        public InitInstrumentResultType Result { get; set; }

        public string Message { get; set; }

        public string MessageTitle { get; set; }
    }
}
