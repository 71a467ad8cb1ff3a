namespace Taldarix.SonoLab.HttpApi
{
    /// <summary>
    /// This is a base class for queries and methods
    /// </summary>
    public abstract class Request
    {
        public abstract object Execute();

        public Request(string text)
        {
            Text = text;
            CorrectedText = text;
        }


        /// <summary>
        /// This is the "command" received by the API.  i.e. pre-parsing and post-parsing
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// This is the corrected text
        /// </summary>
        public string CorrectedText { get; set; }

    }
}
