using System.Collections.Generic;
using Taldarix.SonoLab.MethodManager;

namespace Taldarix.Common.Interfaces
{
    public interface IMethodAndPlateInfoCache
    {
        #region Methods
        MethodInfo GetMethodInfo(string methodName);
        PlateDefinitionInfo GetPlateDefinitionInfo(string plateDefinitionName);
        IEnumerable<MethodInfo> GetAllMethodInfo();
        IEnumerable<PlateDefinitionInfo> GetAllPlateDefinitionInfo();
        List<string> GetMethodNames();
        IEnumerable<string> GetMethodFilePaths();  // Returns full file paths to all the methods on disk
        List<string> GetHolderNames();
        IEnumerable<string> GetHolderFilePaths();  // Returns full file paths to the plate definitions

        // This is for preview an entire stage.
        IEnumerable<MethodInfo> GetMethodInfosThatUsePlates(IEnumerable<string> plateNames);

        // Parse method for InstrumentType, HolderName and CreationNotes.
        // Quickly gets that basic method information from a method file without
        // parsing all steps, nor uncompressing and parsing holder positions.
        // This is used to speed up various methods so we don't have to fully parse
        // all methods to get the basic information.  This data is also cached
        // so it only has to read and parse each method once.  
        // If parseAll is true, all steps and holder positions are also parsed,
        // but method information is still cached.
        //
        // This isn't completely backwards compatible, because there are cases where
        // reading basic information from a method file isn't enough, because we need
        // to parse the method (efficient only covers most common cases).  If there is
        // a parsing error, we will return false and instrumentType, holderName and creationNotes
        // might contain invalid results.  In this case, you need to try to fully read and
        // parse the method with the MethodRepository.GetMethod() method.   Some error
        // conditions can be handled by the method file XML schema, but a few
        // error conditions are not,  particularily:
        //    Old L-Series holders (no scan directions)
        //    MaxHorn AFA steps
        //    Unknown holder names (this is not an error, but these older methods are
        //       not valid so it returns false).
        bool ParseMethod(string methodName, bool parseAll, out InstrumentType instrumentType, out string holderName, out string creationNotes);
        bool ParseMethod(System.IO.Stream methodFileStream, bool parseAll, out InstrumentType instrumentType, out string holderName, out string creationNotes);
        #endregion
    }
}
