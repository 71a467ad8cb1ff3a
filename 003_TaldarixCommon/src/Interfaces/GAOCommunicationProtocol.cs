/*
 * Protocols with explicit codes; Undefined is -1, so default zero means ISO14443A.
 */
namespace Taldarix.Common.Interfaces
{
    public enum GAOCommunicationProtocol
    {
        Undefined = -1,
        ISO14443A = 0,
        ISO14443B = 1,
        ISO15693 = 2,
        PicoTagWithISO14443B = 3,
        PicoTagWithISO15693 = 4,
        Felica = 5
    }
}
