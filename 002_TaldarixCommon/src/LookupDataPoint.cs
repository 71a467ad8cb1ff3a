/*
 * Holds one X/Y pair of a lookup table; LinearLookup sorts these by X and interpolates between
 * neighbouring pairs.
 */
namespace Taldarix.Common
{
    /// <summary>
    /// A single data point for a lookup table. Contains both an X and Y value.
    /// <example>
    /// <![CDATA[
    /// [{X=0.9999847, Y=1.319595}, {X=19.999939, Y=1.9899842}]
    /// ]]>
    /// </example>
    /// </summary>
    public class LookupDataPoint
    {
        public float X { get; set; }
        
        public float Y { get; set; }

        /// <summary>
        /// Formats the pair in the same X=…, Y=… form the example shows, for logs and messages.
        /// </summary>
        public override string ToString()
        {
            return $"X={X}, Y={Y}";
        }
    }
}
