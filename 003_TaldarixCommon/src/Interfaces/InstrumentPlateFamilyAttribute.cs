/*
 * Attribute that tags an enum member or other target with one instrument plate family, read back
 * through the public InstrumentPlateFamily field.
 */
using System;

namespace Taldarix.Common.Interfaces
{

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class InstrumentPlateFamilyAttribute : Attribute
    {
        public InstrumentPlateFamily InstrumentPlateFamily;
        public InstrumentPlateFamilyAttribute(InstrumentPlateFamily instrumentPlateFamily)
        {
            this.InstrumentPlateFamily = instrumentPlateFamily;
        }
    }
}
