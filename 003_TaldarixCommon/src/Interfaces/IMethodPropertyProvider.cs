namespace Taldarix.Common.Interfaces
{
    public interface IMethodPropertyProvider
    {
        // Get floating point method properties. These properties 
        // will have their names placed in dropdowns on the UI for the user to choose from.
        //
        // Only methods that call RegisterFloatMethodProperty will have
        // these properties filled!  Otherwise GetFloatValue will return null.
        //
        // Returns null if property name isn't in range.
        // Hard codes: 0 to NumFloatMethodProperties-1, all which begin with MethodProperty
        // Returns null if property is unknown. 
        float? GetFloatValue(string propertyName);
    }
}
