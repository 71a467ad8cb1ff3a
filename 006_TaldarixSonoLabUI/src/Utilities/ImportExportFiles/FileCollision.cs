/*
 * Pairs a file with the action to take on a name collision. The constructor always sets the
 * action, which overrides the Replace initializer.
 */
using Taldarix.Common.FileSystem;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public class FileCollision
    {
        public IFile File { get; private set; }

        public FileCollisionAction CollisionAction { get; set; } = FileCollisionAction.Replace;

        public FileCollision(IFile file, FileCollisionAction collisionAction)
        {
            File = file;
            CollisionAction = collisionAction;
        }
    }
}
