/*
 * Answers questions about the installed extension and the Visual Studio instance hosting it.
 * Version, host version and install folder are each computed on first read and kept in static
 * fields, so all instances share one value per process and later reads skip the disk or IDE
 * lookup. File lookup scans a project's top-level items and returns the path of a match, or null.
 */
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Drabelor.HybridizerExtension.Professional.Models
{
    public class VsPackageModel : IVsPackageModel
    {
        private static string _version;
        public string Version
        {
            get
            {
                if (string.IsNullOrEmpty(_version))
                {
                    // CodeBase is a file URI; unescaping turns sequences such as %20 back into
                    // characters before converting to a local path.
                    var path = Path.GetFullPath(Uri.UnescapeDataString(new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath));

                    var doc_vsix = new XmlDocument();
                    doc_vsix.Load(Path.Combine(Path.GetDirectoryName(path), "extension.vsixmanifest"));

                    // Takes the Version attribute of Identity under Metadata in the manifest;
                    // First throws if either element is missing.
                    _version = doc_vsix.DocumentElement
                                       .ChildNodes.Cast<XmlElement>()
                                       .First(_ => _.Name == "Metadata")
                                       .ChildNodes.Cast<XmlElement>()
                                       .First(_ => _.Name == "Identity")
                                       .GetAttribute("Version");
                }
                return _version;
            }
        }

        private static string _visualStudioVersion;
        public string VisualStudioVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_visualStudioVersion))
                {
                    // Relies on the IDE's global service provider, so the first read has to happen
                    // inside a running Visual Studio.
                    var dte = (DTE)Package.GetGlobalService(typeof(DTE));
                    _visualStudioVersion = dte.Version;
                }
                return _visualStudioVersion;
            }
        }

        private static string _assemblyDirectory;
        public string AssemblyDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(_assemblyDirectory))
                {
                    var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                    _assemblyDirectory = Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
                }
                return _assemblyDirectory;
            }
        }

        public string GetFilePath(Project project, string filename)
        {
            try {
                // Project item collections are indexed from 1, and only top-level items are
                // searched; the first case-insensitive name match wins, and any exception, COM
                // errors included, ends in null.
                for (int i = 1; i <= project.ProjectItems.Count; i++)
                {
                    var item = project.ProjectItems.Item(i);

                    if(string.Equals(item.Name, filename, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return item.get_FileNames(0);
                    }
                }
            } catch
            {

            }
            return null;
        }
    }
}
