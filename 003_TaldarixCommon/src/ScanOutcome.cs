/*
 * Results of a consumable scan, each with a readable Description label except Undefined.
 */
using System.ComponentModel;

namespace Taldarix.Common
{
    /// <summary>
    /// Reasons for consumable scan in to be successful or not.
    /// </summary>
    public enum ScanOutcome
    {
        /// <summary>
        /// Undefined is -1, so Success takes 0 and default(ScanOutcome) is Success, not Undefined;
        /// Undefined also has no Description.
        /// </summary>
        Undefined = -1,
        [Description("Success")]                        Success,
        [Description("Scanner not connected")]          NotConnected,
        [Description("Tag not found")]                  TagNotFound,
        [Description("Scan failure")]                   ScanFailure,
        [Description("Invalid state")]                  InvalidState,
        [Description("Invalid number of bytes")]        InvalidNumberOfBytes,
        [Description("Bypass test")]                    BypassTest,    
        [Description("Invalid crypto hash")]            InvalidCryptoHash,
        [Description("Plate expired")]                  PlateExpired,
        [Description("Part number mismatch")]           PartNumberMismatch,
        [Description("Cover open or light curtain breach")] CoverOpenOrLightCurtainBreach,
        [Description("Plate not programmed")]           PlateNotProgrammed,
        [Description("User cancelled scan")]            Cancelled,
        /// <summary>
        /// Values count up by one from Success, so UsageLimitExceeded is 13; they do not line up
        /// with the RFID_ codes in SystemFailureErrorCodes.
        /// </summary>
        [Description("Consumable usage limit exceeded")] UsageLimitExceeded,
    }
}
