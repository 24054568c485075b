using System;
using System.IO;
using System.Linq;
using Drabelor.HybridizerExtension.Professional.Models;
using Drabelor.HybridizerExtension.Professional.Models.CUDA;
using Drabelor.HybridizerExtension.Professional.Models.Service;
using hybridizer.developer.service;
using Xunit;

// The tests set process environment variables, which is not safe from parallel threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ExtensionTests
    {
        /// <summary>
        /// Visual Studio as a later version reports itself; the real VsPackageModel caches "15.0".
        /// </summary>
        class LaterVisualStudio : IVsPackageModel
        {
            /// <summary>
            /// Members the tests do not reach throw, so any unexpected use fails the test instead
            /// of returning a made-up value.
            /// </summary>
            public string Version => throw new NotImplementedException();
            /// <summary>
            /// 16.0 lies past 15.0, so with this model toolkit 8.0 stays in the list;
            /// VisualStudio15LeavesOutToolkit80 shows the contrast.
            /// </summary>
            public string VisualStudioVersion => "16.0";
            public string AssemblyDirectory => throw new NotImplementedException();
            public string GetFilePath(EnvDTE.Project project, string filename) => throw new NotImplementedException();
        }

        static ExtensionTests()
        {
            Environment.SetEnvironmentVariable("VisualStudioVersion", "15.0");
        }

        static string Folder()
        {
            // A new empty folder for each call gives each toolkit a path that exists. The folders
            // are not deleted afterwards.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        static string[] Listed(IVsPackageModel vsPackageModel, string v80, string v90, string v91)
        {
            // Passing null removes the variable, which is how a toolkit is made to look
            // uninstalled; every test sets all three, so values from a previous test do not leak.
            Environment.SetEnvironmentVariable("CUDA_PATH_V8_0", v80);
            Environment.SetEnvironmentVariable("CUDA_PATH_V9_0", v90);
            Environment.SetEnvironmentVariable("CUDA_PATH_V9_1", v91);
            return new CUDAVersionsModel(vsPackageModel).GetCUDAVersions().Select(v => v.VersionString + " " + v.Path).ToArray();
        }

        [Fact]
        public void InstalledToolkitsAreListedInOrder()
        {
            string v80 = Folder(), v90 = Folder(), v91 = Folder();

            Assert.Equal(new[] { "CUDA 8.0 " + v80, "CUDA 9.0 " + v90, "CUDA 9.1 " + v91 }, Listed(new LaterVisualStudio(), v80, v90, v91));
        }

        [Fact]
        public void UnsetOrMissingToolkitsAreSkipped()
        {
            string v91 = Folder();

            // 8.0 is unset and 9.0 points at a folder that does not exist, so only 9.1 remains.
            Assert.Equal(new[] { "CUDA 9.1 " + v91 }, Listed(new LaterVisualStudio(), null, Path.Combine(v91, "missing"), v91));
        }

        [Fact]
        public void VisualStudio15LeavesOutToolkit80()
        {
            string v80 = Folder(), v90 = Folder();

            // The real model reads 15.0 from the static constructor's variable, 8.0 is then left
            // out, and 9.1 is unset, leaving 9.0 alone.
            Assert.Equal(new[] { "CUDA 9.0 " + v90 }, Listed(new VsPackageModel(), v80, v90, null));
        }

        [Fact]
        public void ToolkitNamesAndTemplatePathsLieBesideTheAssembly()
        {
            var version = new CUDAVersion91("/cuda");
            // CodeBase is a file URI; LocalPath turns it into a file system path, and the
            // templates are expected under Templates/CUDA beside that assembly.
            string templates = Path.Combine(Path.GetDirectoryName(new Uri(typeof(VsPackageModel).Assembly.CodeBase).LocalPath), "Templates", "CUDA");

            Assert.Equal("CUDA 9.1", version.VersionString);
            Assert.Equal("91", version.VersionStringTwoChar);
            Assert.Equal(Path.Combine(templates, "CudaRuntime-Cuda9.1.vstemplate"), version.GetProjectTemplateVsTemplateName());
            Assert.Equal(Path.Combine(templates, "CudaRuntime.vcxproj"), version.GetProjectTemplateProjectName());
            Assert.Equal(Path.Combine(templates, "CudaRuntime.filters"), version.GetProjectTemplateFiltersName());
        }

        [Fact]
        public void VersionIsReadFromTheManifestBesideTheAssembly()
        {
            Assert.Equal("1.0.0", new VsPackageModel().Version);
        }

        [Fact]
        public void ProjectItemIsFoundIgnoringCase()
        {
            string folder = Folder();
            File.WriteAllText(Path.Combine(folder, "A.txt"), "");
            File.WriteAllText(Path.Combine(folder, "Kernel.cu"), "");
            var project = new EnvDTE.Project(folder);

            // "KERNEL.CU" matches Kernel.cu despite the case difference; a name with no match
            // gives null.
            Assert.Equal(Path.Combine(folder, "Kernel.cu"), new VsPackageModel().GetFilePath(project, "KERNEL.CU"));
            Assert.Null(new VsPackageModel().GetFilePath(project, "other.cu"));
        }

        [Fact]
        public void ServiceIsStartedOnceAndReceivesTheCommand()
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                new ServiceControl();
                new ServiceControl().ExecuteCommand(Commands.UpdateCurrentSubscriptionSilent);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Equal("Service manager: Drabelor Hybridizer Status started" + Environment.NewLine
                + "Service manager: command 130 sent to Drabelor Hybridizer Status" + Environment.NewLine, output.ToString());
        }
    }
}
