using System;

namespace Taldarix.Common.Interfaces
{
    public interface IScannedTag
    {
        HolderPosition Position { get; }

        IRFIDTag Tag { get; }

        // Formatting String call is here in addition to formatting in the file writer
        // so nothing else has to know about how these fields might have to be formatted
        // such as for the Legacy files.
        string FormatSerialNumber();
        string FormatLotNumber();
        string FormatBuildDate();
    }
}
