/*
 * Abstracts one file: path and names, existence, deletion, and reading through a callback.
 */
using System;

namespace Taldarix.Common.FileSystem
{
    public interface IFile
    {
        string Path { get; }
        string Filename { get; }
        string Name { get; }
        bool Exists();
        void Delete();
        void OpenRead(Action<System.IO.Stream> action);
    }
}
