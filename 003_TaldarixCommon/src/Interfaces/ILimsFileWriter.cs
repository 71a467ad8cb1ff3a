/*
 * Declares a switch for LIMS file output, turned on by Enable and off by Disable.
 */
namespace Taldarix.Common.Interfaces
{
    public interface ILimsFileWriter
    {
        void Enable();
        void Disable();
    }
}
