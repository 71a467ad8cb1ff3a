/*
 * Holds the outcome of a diagnostic collection: the stage reached, whether it succeeded, and the
 * ZipFile; the constructor sets all three and nothing else assigns them.
 */
using System.IO;

namespace Taldarix.Common
{
    public class DiagnosticCollectionResult
    {
        public DiagnosticCollectionResult(DiagnosticCollectionStage finalStage, bool collectionSucceeded, FileInfo zipFile)
        {
            FinalStage = finalStage;
            CollectionSucceeded = collectionSucceeded;
            ZipFile = zipFile;
        }

        public FileInfo ZipFile { get; private set; }
        public bool CollectionSucceeded { get; private set; }
        
        public DiagnosticCollectionStage FinalStage { get; private set; }
    }
}
