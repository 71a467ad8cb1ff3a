/*
 * Flag set of file kinds to import or export, each on its own bit, so Methods & Plates with Logs
 * is 1 | 4 = 5; Description attributes supply display text.
 */
using System;
using System.ComponentModel;
using Taldarix.Common;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    [Flags]
    public enum ImportExportFileTypes
    {
        [Description("Unknown")]
        Unknown = 0,
        [Description("Methods & Plates")]
        MethodsAndPlateDefinitions = 1,
        [Description("History")]
        History = 1 << 1,
        [Description("Logs")]
        Log = 1 << 2         
    }
}
