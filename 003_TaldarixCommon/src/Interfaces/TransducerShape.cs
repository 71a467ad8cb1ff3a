namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The shape of an instrument's transducer: a line treats a column of positions at once, a point one position.
    /// </summary>
    public enum TransducerShape
    {
        Unknown,
        Line,
        Point,
    }
}
