using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    /// <summary>
    /// Checks an entered parameter value against the limits of its tag (see TagLookup): numbers within
    /// Min..Max, text within MinimumLength..MaximumLength. PIP, AIP and dither values are also held to the
    /// maximum of the selected holder when the holder enforces it.
    /// </summary>
    public static class ParameterValidation
    {
        private const string PLATE_MAX_DITHER_TAG_PREFIX = "Plate.MaxDither";

        public static ParameterValidationResult Validate(string tagName, object value)
        {
            return Validate(TagLookup.Singleton.GetTag(tagName), value, null);
        }

        public static ParameterValidationResult ValidatePIP(IHolder holder, object value, string tagName)
        {
            var tag = TagLookup.Singleton.GetTag(tagName);
            return Validate(tag, value, GetMaxPIP(tag, holder));
        }

        public static ParameterValidationResult ValidateAIP(IHolder holder, object value, string tagName)
        {
            var tag = TagLookup.Singleton.GetTag(tagName);
            return Validate(tag, value, GetMaxAIP(tag, holder));
        }

        /// <summary>
        /// Dither radius A, B or C (the letter before "Dither" in the tag name) is held to the plate's
        /// maximum dither distance of the same letter.
        /// </summary>
        public static ParameterValidationResult ValidateDither(IHolder holder, object value, string tagName)
        {
            var tag = TagLookup.Singleton.GetTag(tagName);
            float? holderMax = null;
            int ditherPosition = tagName.IndexOf("Dither");
            if (holder is Plate plate && ditherPosition > 0)
            {
                char axis = tagName[ditherPosition - 1];
                bool enforce = axis == 'A' ? plate.EnforceMax_A_DitherDistance : axis == 'B' ? plate.EnforceMax_B_DitherDistance : plate.EnforceMax_C_DitherDistance;
                if (enforce)
                    holderMax = plate.GetFloatValue(PLATE_MAX_DITHER_TAG_PREFIX + axis);
            }
            return Validate(tag, value, holderMax);
        }

        public static float? GetMaxPIP(ITagInformation tagInfo, IHolder holder)
        {
            var holderMax = holder is Holder h && h.EnforceMaxPIP ? h.MaxPIP : (float?)null;
            return tagInfo?.GetLowestFloatMaxLimit(holderMax);
        }

        public static float? GetMaxAIP(ITagInformation tagInfo, IHolder holder)
        {
            var holderMax = holder is Holder h && h.EnforceMaxAIP ? h.MaxAIP : (float?)null;
            return tagInfo?.GetLowestFloatMaxLimit(holderMax);
        }

        /// <summary>
        /// The lowest running temperature of a method must not lie above its setpoint.
        /// </summary>
        public static ParameterValidationResult ValidateMinTemp(float minRunningTemp, float tempSetpoint)
        {
            return minRunningTemp <= tempSetpoint ? ParameterValidationResult.Success : ParameterValidationResult.Failure;
        }

        /// <summary>
        /// The highest running temperature of a method must not lie below its setpoint.
        /// </summary>
        public static ParameterValidationResult ValidateMaxTemp(float maxRunningTemp, float tempSetpoint)
        {
            return maxRunningTemp >= tempSetpoint ? ParameterValidationResult.Success : ParameterValidationResult.Failure;
        }

        private static ParameterValidationResult Validate(ITagInformation tag, object value, float? customMax)
        {
            if (tag == null || !tag.Validate) return ParameterValidationResult.Success;

            string text = value?.ToString().Trim() ?? string.Empty;
            if (text.Length == 0)
                return tag.IsOptional ? ParameterValidationResult.Success : ParameterValidationResult.Failure;

            bool valid;
            switch (tag.Type)
            {
                case ParameterType.Integer:
                    int? intMax = customMax.HasValue ? tag.GetLowestIntMaxLimit((int)customMax.Value) : tag.GetIntMaxLimit();
                    valid = int.TryParse(text, out int intValue)
                            && (!tag.GetIntMinLimit().HasValue || intValue >= tag.GetIntMinLimit().Value)
                            && (!intMax.HasValue || intValue <= intMax.Value);
                    break;

                case ParameterType.Decimal:
                    float? floatMax = customMax.HasValue ? tag.GetLowestFloatMaxLimit(customMax.Value) : tag.GetFloatMaxLimit();
                    valid = float.TryParse(text, out float floatValue)
                            && (!tag.GetFloatMinLimit().HasValue || floatValue >= tag.GetFloatMinLimit().Value)
                            && (!floatMax.HasValue || floatValue <= floatMax.Value);
                    break;

                default:
                    int minLength = Conversions.TryToInt32(tag.MinimumLength, out int length) ? length : 0;
                    valid = text.Length >= minLength && text.Length <= tag.MaximumLength;
                    break;
            }

            return valid ? ParameterValidationResult.Success : ParameterValidationResult.Failure;
        }
    }
}
