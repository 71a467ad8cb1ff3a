/*
 * Holds one parameter's display and validation metadata and derives input hints, numeric limits
 * and decimal text from it. Keyboard, Type and Units can each be set only once. Min and Max become
 * evaluated ParameterLimit expressions only when Type is already Double at the moment they are
 * assigned, so assignment order changes behavior.
 */
using System;
using System.Text;

using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
	/// <summary>
	/// This information is in some of the Sonoman global methods *.cgm files.
	/// Attributes such as Type, Keyboad, and InputHint are used to determine
	/// how to display the UI dialog box.  Min, Max, MinimumLength and MaximumLength
	/// are used for value validation. 
	/// </summary>
	public class TagInformation : ITagInformation
	{
		public string Name { get; set; }

		private string _units;
		private object _min;
		private object _max;
		private ParameterLimit _minParameterLimit;
		private ParameterLimit _maxParameterLimit;
		private KeyboardKind _keyboard = KeyboardKind.None;
		private ParameterType _type = ParameterType.Undefined;

		private const string INTEGER_PROMPT = "Enter an integer";
		private const string DECIMAL_PROMPT = "Enter a number";
		private const string BETWEEN_RANGE = " between {0} and {1}";
		private const string GREATER_THAN = " greater than or equal to {0}";
		private const string LESS_THAN = " less than or equal to {0}";

		/// <summary>
		/// When false, no generated hint is produced even if limits exist.
		/// </summary>
		public bool Validate { get; set; } = true;

		public int MaximumLength { get; set; } = int.MaxValue;

		public bool MultiLine { get; set; } = false;

		public int Precision { get; set; } = 1;

		public bool IsOptional { get; set; } = false;

		public TagInformation(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Gives a hint only when Validate is on and a limit exists; Double limits print with one
		/// decimal (N1), others as whole numbers (N0), so non-Double limits must be whole-number
		/// text. Example: Type Int, Min "5", Max null gives "Enter an integer greater than or equal
		/// to 5".
		/// </summary>
		private string ConstructInputHint()
		{
			if (Validate)
			{
				if (Min != null || Max != null)
				{
					StringBuilder hint = new StringBuilder();
					if (Type == ParameterType.Decimal) hint.Append(DECIMAL_PROMPT);
					else if (Type == ParameterType.Integer) hint.Append(INTEGER_PROMPT);

					if (Max == null)
					{
						string min = Type == ParameterType.Decimal
								? string.Format("{0:N1}", Convert.ToSingle(Min))
								: string.Format("{0:N0}", Convert.ToInt32(Min));
						hint.AppendFormat(GREATER_THAN, min);
					}
					else if (Min == null)
					{
						string max = Type == ParameterType.Decimal
								? string.Format("{0:N1}", Convert.ToSingle(Max))
								: string.Format("{0:N0}", Convert.ToInt32(Max));
						hint.AppendFormat(LESS_THAN, max);
					}
					else
					{
						string min = Type == ParameterType.Decimal
								? string.Format("{0:N1}", Convert.ToSingle(Min))
								: string.Format("{0:N0}", Convert.ToInt32(Min));
						string max = Type == ParameterType.Decimal
								? string.Format("{0:N1}", Convert.ToSingle(Max))
								: string.Format("{0:N0}", Convert.ToInt32(Max));
						hint.AppendFormat(BETWEEN_RANGE, min, max);
					}
					return hint.ToString();
				}
			}
			return string.Empty;
		}

		public string DisplayName { get; set; }

		public KeyboardKind Keyboard
		{
			get => _keyboard;
			set
			{
				// A second assignment throws even with the same value, but assigning None leaves
				// the property open for a later assignment.
				if (_keyboard != KeyboardKind.None)
					throw new SonoLabException("Cannot redefine Keyboard property");
				_keyboard = value;
			}
		}

		public ParameterType Type
		{
			get => _type;
			set
			{
				if (_type != ParameterType.Undefined)
					throw new SonoLabException("Cannot redefine Type property");
				_type = value;
			}
		}

		public string Units
		{
			get => _units;
			set
			{
				// The guard tests null, so an empty string already counts as set.
				if (_units != null)
					throw new SonoLabException("Cannot redefine Units property");
				_units = value;
			}
		}

		public object Min
		{
			get
			{
				if (_minParameterLimit == null)
					return _min;
				else return _minParameterLimit.Evaluate();
			}
			// For Double parameters each assignment re-parses the string, so an overlaid Min
			// replaces the earlier limit; the getter calls Evaluate on every read.
			set
			{
				_min = value;
				if (Type == ParameterType.Decimal)
				{
					_minParameterLimit = new ParameterLimitParser().Parse((string)value);
				}
			}
		}

		public object Max
		{
			get
			{
				if (_maxParameterLimit == null)
					return _max;
				else return _maxParameterLimit.Evaluate();
			}
			set
			{
				_max = value;
				if (Type == ParameterType.Decimal)
				{
					_maxParameterLimit = new ParameterLimitParser().Parse((string)value);
				}
			}
		}

		public object Default { get; set; }

		public string Prompt { get; set; }

		public object MinimumLength { get; set; }

		/// <summary>
		/// An explicit Prompt wins; an empty or null Prompt falls back to the generated hint.
		/// </summary>
		public string InputHint
		{
			get
			{
				if (string.IsNullOrEmpty(Prompt))
					return ConstructInputHint();
				return Prompt;
			}
		}

		/// <summary>
		/// Convert.ToSingle turns null into 0, so a null value formats as "0.0" at the default
		/// Precision.
		/// </summary>
		public string FormatDecimal(object text, string formatString = null)
		{
			return FormatDecimal(Convert.ToSingle(text), formatString);
		}

		public string FormatDecimal(float value, string formatString = null)
		{
			if (float.IsNaN(value)) return "";

			formatString = formatString ?? GetDecimalFormatString();
			return value.ToString(formatString);
		}

		/// <summary>
		/// Returns the smaller of a custom maximum and Max, treating a custom zero as no custom
		/// limit. Example: custom 50 and Max "100" give 50; custom 0 and Max "100" give 100; custom
		/// 0 with Max null gives 0.
		/// </summary>
		public float? GetLowestFloatMaxLimit(object customMax)
		{
			if (customMax == null && Max == null)
				return null;

			float customMaxFloat = Convert.ToSingle(customMax);
			float maxFloat = Convert.ToSingle(Max);
			if (customMax == null || customMaxFloat == 0)
				return maxFloat;
			else if (Max == null)
				return customMaxFloat;
			else return Math.Min(customMaxFloat, maxFloat);
		}

		/// <summary>
		/// Same rule with integers; Convert.ToInt32 throws on a non-integer string such as "2.5".
		/// </summary>
		public int? GetLowestIntMaxLimit(object customMax)
		{
			if (customMax == null && Max == null)
				return null;

			int customMaxInt = Convert.ToInt32(customMax);
			int maxInt = Convert.ToInt32(Max);
			if (customMax == null || customMaxInt == 0)
				return maxInt;
			else if (Max == null)
				return customMaxInt;
			else return Math.Min(customMaxInt, maxInt);
		}

		public int? GetIntMinLimit()
		{
			return Conversions.TryToInt32(Min, out var value) ? value : null;
		}

		public int? GetIntMaxLimit()
		{
			return Conversions.TryToInt32(Max, out var value) ? value : null;
		}

		public float? GetFloatMinLimit()
		{
			return Conversions.TryToSingle(Min, out var value) ? value : null;
		}

		public float? GetFloatMaxLimit()
		{
			return Conversions.TryToSingle(Max, out var value) ? value : null;
		}

		public override string ToString() => Name;

		/// <summary>
		/// One decimal always shows and further ones up to Precision are optional. Example:
		/// Precision 3 formats 2.12345 as "2.123" and 3 as "3.0".
		/// </summary>
		private string GetDecimalFormatString()
		{
			switch (Precision)
			{
				case 0:
					return "0.";
				case 1:
					return "0.0";
				case 2:
					return "0.0#";
				case 3:
					return "0.0##";
				case 4:
					return "0.0###";
				case 5:
					return "0.0####";
				default:
					throw new SonoLabException($"Invalid Precision value: {Precision}");
			}
		}
	}
}
