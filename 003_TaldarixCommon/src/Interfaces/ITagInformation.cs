/*
 * Describes the input metadata for one named parameter: display name, keyboard kind, value type,
 * units, limits, default, prompt, length bounds, precision and whether it is optional. Min, Max
 * and Default are untyped objects. The Get limit methods return them as nullable int or float, and
 * the Lowest variants also take a custom maximum.
 */
namespace Taldarix.Common.Interfaces
{
	public interface ITagInformation 
	{
		string Name { get; }
		bool Validate { get;  }
		string DisplayName { get; }
		KeyboardKind Keyboard { get;  }
		ParameterType Type { get; }
		string Units { get; }
		object Min { get; }
		object Max { get; }
		object Default { get; }
		string Prompt { get; }
		string InputHint { get; }
		object MinimumLength { get;  }
		int MaximumLength { get; set; }
		bool MultiLine { get; }
		int Precision { get; }
		bool IsOptional { get; set; }
		string FormatDecimal (object text, string formatString = null);
		string FormatDecimal (float value, string formatString = null);
		int? GetIntMinLimit();
		int? GetIntMaxLimit();
		float? GetFloatMinLimit();
		float? GetFloatMaxLimit();
		float? GetLowestFloatMaxLimit (object customMax);
		int? GetLowestIntMaxLimit (object customMax);
	}
}
