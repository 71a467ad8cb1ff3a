namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The value of one acoustic board parameter (guix) as read from the board.
    /// </summary>
    public class Board230ParamValue
    {
        public int ID { get; set; }

        public string Value { get; set; }
    }
}
