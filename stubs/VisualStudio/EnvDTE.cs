// Stand-in for Visual Studio's EnvDTE automation model, the extension's host: only what the
// extension calls, with the values that Visual Studio would give.
using System;
using System.IO;

namespace EnvDTE
{
    /// <summary>
    /// The host itself; Version is what Visual Studio reports of itself, taken from the
    /// environment variable VisualStudioVersion (for example "15.0").
    /// </summary>
    public class DTE
    {
        public string Version
        {
            get { return Environment.GetEnvironmentVariable("VisualStudioVersion"); }
        }
    }

    /// <summary>
    /// A project whose items are the files of its folder.
    /// </summary>
    public class Project
    {
        public Project(string folder)
        {
            ProjectItems = new ProjectItems(folder);
        }

        public ProjectItems ProjectItems { get; }
    }

    public class ProjectItems
    {
        private readonly string[] _files;

        public ProjectItems(string folder)
        {
            _files = Directory.GetFiles(folder);
            Array.Sort(_files, StringComparer.Ordinal);
        }

        public int Count
        {
            get { return _files.Length; }
        }

        /// <summary>
        /// Indexed from 1, as the automation collections are.
        /// </summary>
        public ProjectItem Item(object index)
        {
            return new ProjectItem(_files[Convert.ToInt32(index) - 1]);
        }
    }

    public class ProjectItem
    {
        private readonly string _path;

        public ProjectItem(string path)
        {
            _path = path;
        }

        public string Name
        {
            get { return Path.GetFileName(_path); }
        }

        public string get_FileNames(short index)
        {
            return _path;
        }
    }
}
