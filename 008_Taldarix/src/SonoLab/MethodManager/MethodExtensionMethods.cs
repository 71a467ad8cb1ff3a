/*
 * Extension helpers that work out holder-dependent requirements of a method. Both return false
 * when the method or its holder is null.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    public static class MethodExtensionMethods
    {
        /// <summary>
        /// With the Holder approach, the holder's own RequiresIPValidation flag decides. With
        /// PartNumberList, that flag is used only when the holder has a valid signature; otherwise
        /// the holder's consumable part number is looked up in IPProtectedPartNumbers. Any other
        /// configured approach throws SonoLabException.
        /// </summary>
        public static bool IsIPValidationRequired(this IMethod method)
        {
            IHolder holder = method?.Holder;
            switch (holder)
            {
                case null:
                    return false;
                default:
                    switch (InstrumentConfiguration.IPValidationRequirementApproach)
                    {
                        case IPValidationRequirementApproach.Holder:
                            return holder.RequiresIPValidation;
                        case IPValidationRequirementApproach.PartNumberList:
                            if (holder.HasValidSignature)
                                return holder.RequiresIPValidation;

                            int partNumber = holder.ConsumablePartNumber;
                            return IPProtectedPartNumbers.RequiresIPValidation(partNumber);
                        default:
                            throw new SonoLabException(
                                $"Invalid value of IPValidationRequirementApproach: {InstrumentConfiguration.IPValidationRequirementApproach}");
                    }
            }
        }

        /// <summary>
        /// Only a Plate holder can yield true, through its RequiresHandheld. Every other holder
        /// type returns false. This extension is declared on Method, not IMethod.
        /// </summary>
        public static bool RequiresHandheldRFID(this Method method)
        {
            IHolder holder = method?.Holder;
            switch (holder)
            {
                case null:
                    return false;
                case Plate plate:
                    return plate.RequiresHandheld();
                default:
                    return false;
            }
        }
    }
}
