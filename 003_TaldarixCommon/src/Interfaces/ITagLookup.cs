/*
 * Resolves parameter tag metadata by tag name or by an object and property name. From it, the
 * lookup derives values, defaults, limits, display names and keyboard prompts, which can include
 * custom limits.
 */
namespace Taldarix.Common.Interfaces
{
	public interface ITagLookup
	{
		void LoadParametersFile();
		ITagInformation GetTag (string tagName);
		ITagInformation GetTag (object obj, string propName);
		object GetValue (object obj, string propName);
		string GetKeyboardPrompt (ITagInformation tag, object customMin = null, object customMax = null);
		object GetDefault (object callingClass, string propName);
		object GetMin (object callingClass, string propName);
		object GetMax (object callingClass, string propName);
		string GetDisplayName (object obj, string propName);
	}
}
