/*
 * Attribute that tags an enum member or other target with one instrument family, read back through
 * the public InstrumentFamily field.
 */
using System;

namespace Taldarix.Common.Interfaces
{

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class InstrumentFamilyAttribute : Attribute
    {
        public InstrumentFamily InstrumentFamily;
        public InstrumentFamilyAttribute(InstrumentFamily instrumentFamily)
        {
            this.InstrumentFamily = instrumentFamily;
        }
    }
}
