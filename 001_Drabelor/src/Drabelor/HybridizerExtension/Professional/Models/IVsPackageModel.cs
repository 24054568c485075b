/*
 * Facts about the extension and its host: versions, install folder, and lookup of project files by
 * name.
 */
namespace Drabelor.HybridizerExtension.Professional.Models
{
    public interface IVsPackageModel
    {
        string Version { get; }

        string VisualStudioVersion { get; }

        string AssemblyDirectory { get; }

        string GetFilePath(EnvDTE.Project project, string filename);
    }
}
