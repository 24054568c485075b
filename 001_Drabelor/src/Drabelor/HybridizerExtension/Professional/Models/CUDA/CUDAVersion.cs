using System.IO;

namespace Drabelor.HybridizerExtension.Professional.Models.CUDA
{
    /// <summary>
    /// A toolkit install with its version parts and the paths of the shared project templates.
    /// </summary>
    public abstract class CUDAVersion
    {
        /// <summary>
        /// For example: '9'
        /// </summary>
        public virtual string Major { get; set; }

        /// <summary>
        /// For example '0'
        /// </summary>
        public virtual string Minor { get; set; }

        public virtual string Path { get; set; }

        /// <summary>
        /// For Major "9" and Minor "1" this gives "CUDA 9.1".
        /// </summary>
        public string VersionString
        {
            get
            {
                return $"CUDA {Major}.{Minor}";
            }
        }

        /// <summary>
        /// Concatenates without a separator, so "9" and "1" give "91".
        /// </summary>
        public string VersionStringTwoChar
        {
            get
            {
                // e.g. "90"
                return $"{Major}{Minor}";
            }
        }

        public bool TemplatePathExists
        {
            get
            {
                return Directory.Exists(TemplateDirectoryPath);
            }
        }

        /// <summary>
        /// The version parts are stored as given, without validation.
        /// </summary>
        public CUDAVersion(string path, string major, string minor)
        {
            Path = path;
            Major = major;
            Minor = minor;
        }

        public override string ToString()
        {
            return VersionString;
        }

        /// <summary>
        /// Returns the '.vstemplate' file that Visual Studio needs in order to recognize the Hybridizer CUDA template
        /// </summary>
        public string GetProjectTemplateVsTemplateName()
        {
            // For 9.0 this gives "CudaRuntime-Cuda9.0.vstemplate" in the template folder.
            var templateName = $"CudaRuntime-Cuda{Major}.{Minor}.vstemplate";
            return System.IO.Path.Combine(TemplateDirectoryPath, templateName);
        }

        /// <summary>
        /// Returns the '.vcxproj' file that Visual Studio needs to create the new project.
        /// </summary>
        public string GetProjectTemplateProjectName()
        {
            var projectName = "CudaRuntime.vcxproj"; // file name is identical, whatever the CUDA version

            return System.IO.Path.Combine(TemplateDirectoryPath, projectName);
        }

        public string GetProjectTemplateFiltersName()
        {
            var projectName = "CudaRuntime.filters"; // file name is identical, whatever the CUDA version

            return System.IO.Path.Combine(TemplateDirectoryPath, projectName);
        }

        /// <summary>
        /// Resolves to the Templates\CUDA folder beside the extension assembly, shared by every
        /// version.
        /// </summary>
        public static string TemplateDirectoryPath
        {
            get
            {
                return System.IO.Path.Combine(new VsPackageModel().AssemblyDirectory, "Templates", "CUDA");
            }
        }
    }

    public class CUDAVersion80 : CUDAVersion
    {
        public CUDAVersion80(string path) : base(path, "8", "0")
        {
        }
    }

    public class CUDAVersion90 : CUDAVersion
    {
        public CUDAVersion90(string path) : base(path, "9", "0")
        {
        }
    }

    public class CUDAVersion91 : CUDAVersion
    {
        public CUDAVersion91(string path) : base(path, "9", "1")
        {
        }
    }
}
