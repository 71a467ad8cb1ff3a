using System.Collections.Generic;
using Taldarix.Common.Interfaces;

namespace MethodEditorGUI.InstrumentAdapters
{
    /// <summary>
    /// What the plate editor asks of the adapter of the selected instrument type: show the fields that
    /// type uses, fill defaults, and list, load, validate and save its plate definitions.
    /// </summary>
    public interface IPlateAdapter : IExists
    {
        void Initialize();
        void SetDefaults();
        List<string> GetPlateList();
        bool LoadPlate(string plateName);
        bool Validate();
        void SavePlate(string plateName, bool isNew);
    }
}
