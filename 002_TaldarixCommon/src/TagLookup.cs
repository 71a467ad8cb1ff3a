using System;
using System.Linq;
using System.Reflection;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    //-----------------------------------------------------------------------
    // Encapsulates a simple class that can look up information about tags,
    // and properties on an object.
    // Tags are structures that contain interesting information about
    // some aspect of the system. This could be a value that is subject to
    // optimization, that must be in a certain range, or something else.
    // Object tags are the HW-independent abstraction of the settings on
    // a processing board, or other such object. Object Tags are parameterized,
    // and define the properties and values of config properties on the object.
    // (e.g. sonication 99% amplitude, 150J at 600watts...)
    //-----------------------------------------------------------------------
    public class TagLookup : ITagLookup
    {
        // THE PROMPT-constants ~n
        private const string INTEGER_PROMPT = "{0} is an integer";
        private const string DECIMAL_PROMPT = "{0} is a number";
        private const string BETWEEN_RANGE = " between {0} and {1}";
        private const string GREATER_THAN = " greater than or equal to {0}";
        private const string LESS_THAN = " less than or equal to {0}";
        private const string STRING_PROMPT = "{0} is a text string";
        private const string FILENAME_PROMPT = "{0} is a valid filename";
        private const string PASSWORD_PROMPT = "{0} is a valid password";
        private const string DATE_PROMPT = "{0} is a valid date";
        private const string DECIMAL_PROMPT_FORMAT_STRING = "0.0#";

        // THE LOGGER ~n
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        // used to make this singleton ~n
        private TagLookup()
        {
        }

        //-----------------------------------------------------------------------
        // Singleton
        //-----------------------------------------------------------------------
        public static ITagLookup Singleton { get; } = new TagLookup();

        //-----------------------------------------------------------------------
        // Gets the tag name.
        //-----------------------------------------------------------------------
        public static string GetTagName(object obj, string propName)
        {
            // get the property ~n
            PropertyInfo propInfo = obj.GetType().GetProperty(propName);

            return GetTagName(propInfo);
        }

        //-----------------------------------------------------------------------
        // Gets the tag name that corresponds to the specified parameter
        // attribute, by reflecting on the property info and looking for
        // a parameter attribute.
        //-----------------------------------------------------------------------
        public static string GetTagName(PropertyInfo propertyInfo)
        {
            var parameterAttribute = (ParameterAttribute)propertyInfo.GetCustomAttributes(typeof(ParameterAttribute)).FirstOrDefault();

            return parameterAttribute?.Name;
        }

        // THE PARAMETER DATA ~n
        private readonly ParameterDataRepository _parameterDataRepository = new ParameterDataRepository();

        //-----------------------------------------------------------------------
        // Load the parameters file. We'll want to use a property that fs
        // bound to the parameters file so that we can tell if the parameters
        // file fs changed through GUI interaction.
        //-----------------------------------------------------------------------
        public void LoadParametersFile()
        {
            _parameterDataRepository.LoadParameterData(InstrumentConfiguration.Instrument);

            // log the parameter data when configured to do so ~n
            if (InstrumentConfiguration.Taldarix_LogParameters)
            {
                _parameterDataRepository.LogParameterData();
            }
        }

        //-----------------------------------------------------------------------
        // Gets the tag that has the specified tag name.
        //-----------------------------------------------------------------------
        public ITagInformation GetTag(string tagName)
        {
            return tagName == null ? null : _parameterDataRepository.GetParameterData(tagName);
        }

        //-----------------------------------------------------------------------
        // Gets the tag that corresponds to the property on the binding source.
        // Returns null if the property doesn't have an associated XML tag, which
        // could happen if the property isn't /configured/ by device parameters.
        //-----------------------------------------------------------------------
        public ITagInformation GetTag(object obj, string propName)
        {
            string tagName = GetTagName(obj, propName);

            return GetTag(tagName);
        }

        //-----------------------------------------------------------------------
        // Gets the value of the specified property on the binding source.
        //-----------------------------------------------------------------------
        public object GetValue(object obj, string propName)
        {
            return obj.GetType().GetProperty(propName).GetValue(obj);
        }

        //-----------------------------------------------------------------------
        // Gets the keyboard prompt associated with a tag, and optionally with
        // custom min and max values. Callers can pass in a custom min and max
        // to customize the prompt, in case the tag prompt is generic and the
        // caller requires something more specific per the context they are
        // resolving the prompt in.
        // Namely:
        //      -- Time
        //      -- Amplitude
        //      -- Flow Rate
        //-----------------------------------------------------------------------
        public string GetKeyboardPrompt(ITagInformation tag, object customMin = null, object customMax = null)
        {
            var prompt = string.Empty;

            // just in case... implement Null Object if this keeps up i guess ~n
            if (tag == null)
            {
                return prompt;
            }
            else if (!string.IsNullOrEmpty(tag.Prompt))
            {
                // look to see if we have a tag-derived prompt first ~n
                return tag.Prompt;
            }
            else if (tag.Type == ParameterType.String)
            {
                // locale the keyboard to the type ~n
                return string.Format(STRING_PROMPT, tag.DisplayName);
            }
            else if (tag.Type == ParameterType.FileName)
            {
                // locale the keyboard to the string ~n
                return string.Format(FILENAME_PROMPT, tag.DisplayName);
            }
            else if (tag.Type == ParameterType.Password)
            {
                // locale the keyboard to a password entry ~n
                return string.Format(PASSWORD_PROMPT, tag.DisplayName);
            }
            else if (tag.Type == ParameterType.Date)
            {
                // locale the keyboard to a date entry ~n
                return string.Format(DATE_PROMPT, tag.DisplayName);
            }
            else
            {
                object min = customMin == null ? tag.Min : customMin;
                object max = customMax == null ? tag.Max : customMax;

                // the prompt ~n
                if (tag.Type == ParameterType.Decimal)
                {
                    prompt = string.Format(DECIMAL_PROMPT, tag.DisplayName);
                }
                else if (tag.Type == ParameterType.Integer)
                {
                    prompt = string.Format(INTEGER_PROMPT, tag.DisplayName);
                }

                if (min == null && max == null)
                {
                    return prompt;
                }
                else if (max == null)
                {
                    var minString = tag.Type == ParameterType.Decimal ?
                        tag.FormatDecimal(min, DECIMAL_PROMPT_FORMAT_STRING) :
                        string.Format("{0:N0}", Convert.ToInt32(min));

                    prompt = prompt + string.Format(GREATER_THAN, minString);
                }
                else if (min == null)
                {
                    var maxString = tag.Type == ParameterType.Decimal ?
                        tag.FormatDecimal(max, DECIMAL_PROMPT_FORMAT_STRING) :
                        string.Format("{0:N0}", Convert.ToInt32(max));

                    prompt = prompt + string.Format(LESS_THAN, maxString);
                }
                else
                {
                    // the range ~n
                    var minString = tag.Type == ParameterType.Decimal ?
                        tag.FormatDecimal(min, DECIMAL_PROMPT_FORMAT_STRING) :
                        string.Format("{0:N0}", Convert.ToInt32(min));
                    var maxString = tag.Type == ParameterType.Decimal ?
                        tag.FormatDecimal(max, DECIMAL_PROMPT_FORMAT_STRING) :
                        string.Format("{0:N0}", Convert.ToInt32(max));

                    prompt = prompt + string.Format(BETWEEN_RANGE, minString, maxString);
                }
            }

            return prompt;
        }

        //-----------------------------------------------------------------------
        // Gets the default value for the property on the binding source.
        // The data bound tag name will name a Tag XML artifact, which
        // will have the min/max defined. The current/default values may
        // reside here, or on binding source.
        //-----------------------------------------------------------------------
        public object GetDefault(object obj, string propName)
        {
            string tagName = GetTagName(obj, propName);
            return GetTag(tagName)?.Default;
        }

        //-----------------------------------------------------------------------
        // Gets the minimum value for the property on the binding source.
        // The data bound tag name will name a Tag XML artifact, which
        // will have the min/max defined. The current/default values may
        // reside here, or on binding source.
        //-----------------------------------------------------------------------
        public object GetMin(object obj, string propName)
        {
            string tagName = GetTagName(obj, propName);
            return GetTag(tagName)?.Min;
        }

        //-----------------------------------------------------------------------
        // Gets the maximum value for the property on the binding source.
        // The data bound tag name will name a Tag XML artifact, which
        // will have the min/max defined. The current/default values may
        // reside here, or on binding source.
        //-----------------------------------------------------------------------
        public object GetMax(object obj, string propName)
        {
            string tagName = GetTagName(obj, propName);
            return GetTag(tagName)?.Max;
        }

        //-----------------------------------------------------------------------
        // Gets the display name. This is the name that will be used to resolve
        // text within the GUI, as in the prompt that is generated during keypad
        // interaction.
        //-----------------------------------------------------------------------
        public string GetDisplayName(object obj, string propName)
        {
            string tagName = GetTagName(obj, propName);
            var tag = GetTag(tagName);
            return tag?.DisplayName;
        }
    }
}
