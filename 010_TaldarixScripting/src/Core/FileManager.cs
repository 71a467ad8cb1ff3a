/*
 * Static helpers for script files and XML settings. They cover a lazily created scripts folder,
 * saving, deleting and listing scripts as (file name, source, full path) tuples, naming new
 * scripts, and XML serialization of objects. Nearly every method first calls
 * ScriptExecutor.ThrowIfAborted, which pauses about 20 ms and throws SonoLabScriptAbortException
 * while an abort is pending. When a running script calls these helpers, they stop it once the user
 * aborts. Script names are resolved against ScriptsDir, while the overloads that take paths use
 * those paths as given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Taldarix.Common;

namespace Taldarix.Scripting.Core
{
    public static class FileManager
    {
        public static string ScriptsDir
        {
            get
            {
                // Resolved and created only on the first read, and later reads return the cached
                // path. Assigning a path skips the creation step, and assigning null makes the
                // next read resolve and create the standard folder again.
                if (_scriptsDir == null)
                {
                    var scriptsDir = Standards.Instance.SonoLab10ScriptsDirectory;

                    if (!Directory.Exists(scriptsDir))
                    {
                        Directory.CreateDirectory(scriptsDir);
                    }

                    _scriptsDir = scriptsDir;
                }

                return _scriptsDir;
            }
            set => _scriptsDir = value;
        }

        private static string _scriptsDir;

        /// <summary>
        /// Save a acript after editing
        /// </summary>
        public static void FileSave(string name, string source)
        {
            ScriptExecutor.ThrowIfAborted();
            // A rooted name replaces ScriptsDir in the combined path; the file is created or
            // overwritten.
            var fullPath = Path.Combine(ScriptsDir, name);
            File.WriteAllText(fullPath, source);
        }


        /// <summary>
        /// Save As from the file menu, save as an arbitrary name and path
        /// </summary>
        public static void FileSaveAs(string filePath, string source)
        {
            ScriptExecutor.ThrowIfAborted();
            File.WriteAllText(filePath, source);
        }

        /// <summary>
        /// Invoked by Delete command or Delete diolog, remove file from file system
        /// </summary>
        public static void FileRemove(string path)
        {
            ScriptExecutor.ThrowIfAborted();
            File.Delete(path);
        }

        public static void SaveSerializable(object serializableObject, string fullFilePath)
        {
            ScriptExecutor.ThrowIfAborted();
            var xmlSerializer = new XmlSerializer(serializableObject.GetType());
            var dirName = Path.GetDirectoryName(fullFilePath);
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }
            // File.OpenWrite does not truncate an existing file. Deleting it first stops a shorter
            // new document from leaving old bytes at its end.
            if (File.Exists(fullFilePath))
            {
                File.Delete(fullFilePath);
            }

            using (var stream = File.OpenWrite(fullFilePath))
            {
                xmlSerializer.Serialize(stream, serializableObject);
            }
        }

        public static bool LoadSerializable<TSerializable>(string filePath, ref TSerializable placement)
        {
            ScriptExecutor.ThrowIfAborted();
            var xmlSerializer = new XmlSerializer(typeof (TSerializable));
            // A missing file returns false and leaves placement unchanged, so callers can pass in
            // defaults.
            if (File.Exists(filePath))
            {
                using (var stream = File.OpenRead(filePath))
                {
                    placement = (TSerializable)xmlSerializer.Deserialize(stream);
                    return true;
                }
            }
            return false;
        }

        #region Script Files

        public static Tuple<string, string, string> CreateNewScript()
        {
            ScriptExecutor.ThrowIfAborted();

            var scriptName = "NewScript.py";
            var fullPath = Path.Combine(ScriptsDir, scriptName);
            var scriptSource = BuildScriptSource();

            // Tries NewScript.py, then NewScript2.py, NewScript3.py and so on. With the first two
            // present, suffix reaches 3 and the new file is NewScript3.py.
            var suffix = 1;
            var exists = true;
            var scriptPath = scriptName;
            while (exists)
            {
                exists = File.Exists(fullPath);
                if (exists)
                {
                    suffix++;
                    scriptPath = $"NewScript{suffix}.py";
                    fullPath = Path.Combine(ScriptsDir, scriptPath);
                }
            }

            // Writing the template at once claims the chosen name, so the next call picks the
            // following number.
            FileSave(scriptPath, scriptSource);

            // Returns the file name, the template source and the full path, in the same order as
            // the GetScripts tuples.
            return Tuple.Create(scriptPath, scriptSource, fullPath);
        }

        /// <summary>
        /// Fill out the complete collection of script tuples from a directory
        /// </summary>
        /// <param name="filter">*.litescript</param>
        public static List<Tuple<string, string, string>> GetScripts(string filter)
        {
            ScriptExecutor.ThrowIfAborted();

            var scripts = new List<Tuple<string, string, string>>();

            // filter is a search pattern such as *.py, and the enumerated paths already include
            // ScriptsDir.
            var files = Directory.EnumerateFiles(ScriptsDir, filter);

            foreach (var s in files)
            {
                var fullName = Path.Combine(ScriptsDir, s);
                var source = GetScriptSource(fullName);
                scripts.Add(Tuple.Create(Path.GetFileName(s), source, s));
            }

            return scripts;
        }

        /// <summary>
        /// Fill out the complete collection of script tuples from a directory
        /// </summary>
        /// <param name="filter">*.litescript</param>
        public static List<Tuple<string, string, string>> GetScripts(string dirPath, string filter)
        {
            ScriptExecutor.ThrowIfAborted();

            var scripts = new List<Tuple<string, string, string>>();

            var files = Directory.EnumerateFiles(dirPath, filter);

            foreach (var s in files)
            {
                var source = GetScriptSource(s);
                scripts.Add(Tuple.Create(Path.GetFileName(s), source, s));
            }

            return scripts;
        }

        /// <summary>
        /// Fill out the complete collection of script tuples from a directory
        /// </summary>
        /// <param name="scripts">Paths</param>
        /// <param name="extension">.litescript</param>
        public static List<Tuple<string, string, string>> GetScripts(string[] scripts, string extension)
        {
            ScriptExecutor.ThrowIfAborted();

            var scriptList = new List<Tuple<string, string, string>>();

            foreach (var s in scripts)
            {
                var fi = new FileInfo(s);

                // FileInfo.Extension includes the leading dot and the comparison is
                // case-sensitive, so extension must be given like .py. Paths that do not exist are
                // skipped without error.
                if (!fi.Exists || fi.Extension != extension)
                    continue;

                var source = GetScriptSource(s);
                scriptList.Add(Tuple.Create(fi.Name, source, fi.FullName));
            }

            return scriptList;
        }

        public static bool CheckScriptFileName(string scriptName, out string fullPath)
        {
            ScriptExecutor.ThrowIfAborted();

            fullPath = Path.Combine(ScriptsDir, scriptName);
            // True means the name is free; fullPath is set whether or not the file exists.
            return !File.Exists(fullPath);
        }

        public static string GetScriptSource(string fullpath)
        {
            return File.ReadAllText(fullpath);
        }

        public static string BuildScriptSource()
        {
            var source = new StringBuilder();
            // New scripts start with these imports, so members of these .NET namespaces can be
            // used unqualified.
            source.AppendLine( "from System import *;" );
            source.AppendLine( "from System.Windows import *;" );
            source.AppendLine( "from System.IO import *;" );
            source.AppendLine();

            return source.ToString();

        }

        #endregion
        
    }
}
