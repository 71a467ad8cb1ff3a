/*
 * Result codes for instrument communication; the trailing comments give each member's implicit
 * value, and CommandRefused follows at 12.
 */
namespace Taldarix.Common
{
    public enum CommError
    { 
              None,   //0
              ConnectionError,//1
              MessageError,//2
              SendError,//3
              ReceiveError,//4
              CommandError,//5
              Timeout ,//6
              NAK0,//7
              NAK1,//8
              GeneralFailure,//9
              CommandFault,//10
              OffByOneError,//11
              CommandRefused
    }
}
