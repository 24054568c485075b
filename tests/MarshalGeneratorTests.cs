/*
 * Builds a small project in-process through MSBuild with the marshal generator task, then checks
 * the text of the generated Wrappers.<flavor>.cs files. KernelsBuild writes the project and kernel
 * source into a fresh temp folder and builds once in its constructor. As a class fixture it is
 * created once, so the default CUDA;OMP build is shared by the tests. Tests that need other inputs
 * construct their own.
 */
extern alias BuildTask;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Build.Execution;
using Microsoft.Build.Logging;
using Xunit;

namespace Tests
{
    public class KernelsBuild
    {
        /// <summary>
        /// {0} is the task assembly path, used to load the task and as a reference so Kernels.cs
        /// can resolve EntryPointAttribute; {1} is the semicolon-separated flavor list. Doubled
        /// quotes are literal quotes in a verbatim string, and the XML holds no braces that
        /// string.Format would misread.
        /// </summary>
        const string Project = @"<Project>
  <PropertyGroup>
    <Configuration>Debug</Configuration>
    <Platform>AnyCPU</Platform>
    <OutputType>Library</OutputType>
    <IntermediateOutputPath>obj/</IntermediateOutputPath>
    <TargetPath>obj/Kernels.dll</TargetPath>
  </PropertyGroup>
  <UsingTask TaskName=""Hybridizer.VSIntegration.BuildSatelliteTask.MarshalGeneratorTask"" AssemblyFile=""{0}"" />
  <ItemGroup>
    <Compile Include=""Kernels.cs"" />
    <Reference Include=""Task""><HintPath>{0}</HintPath></Reference>
  </ItemGroup>
  <Target Name=""Build"">
    <MarshalGeneratorTask OutputSourceName=""Wrappers.cs"" Flavors=""{1}"" DllNames=""k_cuda.dll;k_omp.dll"" Configuration=""$(Configuration)"" Platform=""$(Platform)"" />
  </Target>
</Project>";

        /// <summary>
        /// Covers each case the tests inspect: static and instance entry points, a nested type, a
        /// name given as a named argument, and a parameter attribute with constructor and named
        /// arguments. It also has an array, a generic type and an enum.
        /// </summary>
        public const string Kernels = @"using Hybridizer.VSIntegration.BuildSatelliteTask;
namespace K
{
    public enum Mode { Fast }
    public class HintAttribute : System.Attribute
    {
        public HintAttribute(int size) { }
        public int Level { get; set; }
    }
    public class Outer
    {
        [EntryPoint(""outer_sum"")]
        public static int Sum(int n, [Hint(4, Level = 2)] float[] a, System.Collections.Generic.List<int> l, Mode m) { return n; }
        [EntryPoint(""outer_self"")]
        public void Self(double x) { }
        public class Inner
        {
            [EntryPoint(Name = ""inner_run"")]
            public static void Run(long y) { }
        }
    }
}";

        /// <summary>
        /// Unique per instance so builds never share files; the folder is left behind after the
        /// test.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly StringBuilder Log = new StringBuilder();
        /// <summary>
        /// The task assembly is expected in the test run's base directory.
        /// </summary>
        public readonly string Task = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Hybridizer.VSIntegration.BuildSatelliteTask.dll");
        /// <summary>
        /// Set only by the constructor's build; a later call to Build returns its result without
        /// updating this field.
        /// </summary>
        public readonly BuildResultCode Result;

        public KernelsBuild() : this("CUDA;OMP", Kernels) { }

        internal KernelsBuild(string flavors, string source)
        {
            Directory.CreateDirectory(Path.Combine(Folder, "obj"));
            File.WriteAllText(Path.Combine(Folder, "Kernels.proj"), string.Format(Project, Task, flavors));
            File.WriteAllText(Path.Combine(Folder, "Kernels.cs"), source);
            Result = Build();
        }

        public BuildResultCode Build()
        {
            // The variable is process-wide; setting it on every build keeps it right even if
            // something else in the process changed it.
            Environment.SetEnvironmentVariable("MSBUILD_EXE_PATH", Task);
            // Normal-verbosity output is appended to Log, which failing assertions print and some
            // tests search for messages.
            var parameters = new BuildParameters { Loggers = new[] { new ConsoleLogger(Microsoft.Build.Framework.LoggerVerbosity.Normal, s => Log.Append(s), null, null) } };
            // Builds the Build target explicitly, with no global properties.
            var request = new BuildRequestData(Path.Combine(Folder, "Kernels.proj"), new Dictionary<string, string>(), null, new[] { "Build" }, null);
            return BuildManager.DefaultBuildManager.Build(parameters, request).OverallResult;
        }

        public string Wrapper(string flavor)
        {
            // OutputSourceName "Wrappers.cs" yields one file per flavor with the flavor before the
            // extension, for example Wrappers.CUDA.cs in the project folder.
            return File.ReadAllText(Path.Combine(Folder, "Wrappers." + flavor + ".cs"));
        }
    }

    public class MarshalGeneratorTests : IClassFixture<KernelsBuild>
    {
        readonly string cuda, omp;

        public MarshalGeneratorTests(KernelsBuild build)
        {
            // If the shared build failed, every test fails here with the whole log, instead of
            // later with a missing-file error.
            Assert.True(build.Result == BuildResultCode.Success, build.Log.ToString());
            cuda = build.Wrapper("CUDA");
            omp = build.Wrapper("OMP");
        }

        [Fact]
        public void BuildWritesOneWrapperFilePerFlavorBesideTheProject()
        {
            Assert.StartsWith("namespace HybridizerExtensions.CUDA {", cuda);
            Assert.StartsWith("namespace HybridizerExtensions.OMP {", omp);
        }

        [Fact]
        public void StaticKernelsReopenTheirDeclaringTypesAsPartial()
        {
            // Tabs and newlines are matched exactly, so any change to the generator's layout
            // breaks these assertions. The second one shows Inner reopened inside a reopened
            // Outer.
            Assert.Contains("namespace K {" + Environment.NewLine + "\t\tpublic partial class Outer {" + Environment.NewLine, cuda);
            Assert.Contains("namespace K {" + Environment.NewLine + "\t\t\tpartial class Outer {" + Environment.NewLine + "\t\tpartial class Inner {" + Environment.NewLine, cuda);
            Assert.Contains("public static void Run_CUDA (", cuda);
        }

        [Fact]
        public void InstanceKernelsBecomeExtensionMethods()
        {
            // Self is an instance method, so the receiver becomes a this parameter named
            // __hybridizer_self and is passed first to the extern wrapper.
            Assert.Contains("public static void Self_OMP (this global::K.Outer __hybridizer_self", omp);
            Assert.Contains("outer_self_ExternCWrapper_OMP (__hybridizer_self, x", omp);
        }

        [Fact]
        public void OnlyCudaPassesTheLaunchValuesBeforeTheArguments()
        {
            // For CUDA the six launch values (grid x and y, block x, y and z, shared size) come
            // before n, a, l and m, and the call's error code is stored; OMP calls the wrapper
            // with the arguments alone and returns its result.
            Assert.Contains("HybridizerExtension.CUDA.Error = outer_sum_ExternCWrapper_CUDA (global::Hybridizer.Runtime.CUDAImports.HybridizerExtension.CUDA.GridDim.x", cuda);
            Assert.Contains("HybridizerExtension.CUDA.SharedSize, n, a, l, m", cuda);
            Assert.Contains("int gridDim_x, int gridDim_y, int blockDim_x, int blockDim_y, int blockDim_z, int shared", cuda);
            Assert.Contains("return outer_sum_ExternCWrapper_OMP (n, a, l, m", omp);
            Assert.DoesNotContain("gridDim", omp);
        }

        [Fact]
        public void ParametersThatAreNeitherPrimitiveNorEnumGetTheFlavorsMarshaler()
        {
            // {0} is the marshaler class and {1} the parameter. The array a and the list l get the
            // flavor's marshaler, while n (int) and m (enum) appear with no marshaling attribute.
            string marshal = "[global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(global::Hybridizer.Runtime.CUDAImports.{0}))] global::{1}";
            Assert.Contains(string.Format(marshal, "CudaMarshaler", "System.Single[] a"), cuda);
            Assert.Contains(string.Format(marshal, "MainMemoryMarshaler", "System.Collections.Generic.List<global::System.Int32> l"), omp);
            Assert.Contains("\tglobal::System.Int32 n, ", omp);
            Assert.Contains("\tglobal::K.Mode m) ; ", omp);
        }

        [Fact]
        public void ParameterAttributesAndTypesAreWrittenInFull()
        {
            Assert.Contains("public static System.Int32 Sum_OMP (", omp);
            // Each attribute argument, the named Level included, is written as a cast to its fully
            // qualified type.
            Assert.Contains("[global::K.HintAttribute((global::System.Int32)(4), Level = (global::System.Int32)(2))] global::System.Single[] a", omp);
            Assert.Contains(" global::System.Collections.Generic.List<global::System.Int32> l", omp);
        }

        [Fact]
        public void EntryPointNameAndNamedArgumentsReachTheDllImport()
        {
            // k_cuda.dll pairs with CUDA and k_omp.dll with OMP, the same order as in Flavors and
            // DllNames; inner_run comes from a named argument, not the constructor.
            Assert.Contains("DllImportAttribute(\"k_cuda.dll\", EntryPoint=\"outer_sum\"", cuda);
            Assert.Contains("DllImportAttribute(\"k_omp.dll\", EntryPoint=\"inner_run\"", omp);
        }

        [Fact]
        public void UnknownFlavorFailsTheBuild()
        {
            // GPU is not a known flavor, so the task fails the build and the log names the flavor
            // in angle brackets.
            var build = new KernelsBuild("CUDA;GPU", KernelsBuild.Kernels);

            Assert.Equal(BuildResultCode.Failure, build.Result);
            Assert.Contains("Unknown flavor <GPU>", build.Log.ToString());
        }

        [Fact]
        public void ProjectThatDoesNotCompileWritesNoWrapper()
        {
            // Source that does not compile makes the task log a message and return without failing
            // the build, and no wrapper file is written.
            var build = new KernelsBuild("CUDA", "class Broken {");

            Assert.Equal(BuildResultCode.Success, build.Result);
            Assert.Contains("Compilation failed => run regular build for details", build.Log.ToString());
            Assert.False(File.Exists(Path.Combine(build.Folder, "Wrappers.CUDA.cs")));
        }

        [Fact]
        public void RebuildInTheSameHostRefreshesAStaleReferenceCopyAndLoadsNoCompiledAssembly()
        {
            // A build of its own, so overwriting files in obj cannot disturb the shared fixture.
            var build = new KernelsBuild();
            string copy = Path.Combine(build.Folder, "obj", Path.GetFileName(build.Task));
            File.WriteAllText(copy, "older build");
            // The copy differs in content and carries an old timestamp, so it is stale by both
            // measures.
            File.SetLastWriteTimeUtc(copy, new DateTime(2000, 1, 1));

            // The second build runs in the same process as the first, and must replace the copy
            // with the current task bytes.
            Assert.True(build.Build() == BuildResultCode.Success, build.Log.ToString());
            Assert.Equal(File.ReadAllBytes(build.Task), File.ReadAllBytes(copy));
            // Both load contexts are checked, since assemblies loaded for reflection only are not
            // listed by GetAssemblies.
            Assert.DoesNotContain(AppDomain.CurrentDomain.GetAssemblies().Concat(AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies()), a => a.GetName().Name.StartsWith("ReflectionOnlyCompiled"));
        }

        [Fact]
        public void BuildTaskConfigFileReadsAndWritesLikeTheCompilers()
        {
            // TraceConfig is set explicitly so its default values are written out.
            var written = ConfigFileTests.Write(new BuildTask::Drabelor.Hybridizer.HybridizerConfigFile { DllFullPath = "a.dll", Profiles = new[] { "Release", "Fast" }, TraceConfig = new BuildTask::Drabelor.Hybridizer.TraceConfig() });
            var read = ConfigFileTests.Read<BuildTask::Drabelor.Hybridizer.HybridizerConfigFile>(written);

            // Reading the same XML into the class reached without the alias and writing it again
            // must give identical text, so both classes agree on element names, attributes and
            // defaults.
            Assert.Equal(written, ConfigFileTests.Write(ConfigFileTests.Read<Drabelor.Hybridizer.HybridizerConfigFile>(written)));
            Assert.Equal(new[] { "Release", "Fast" }, read.Profiles);
            // These flags were never set, so true must come from the task-side class's defaults.
            Assert.True(read.GenerateLineInformation && read.GenerateAllFile && read.GenerateHiddenStubs);
            Assert.Equal(new[] { 100, 200, 2 }, new[] { read.TraceConfig.MaxStackDumps, read.TraceConfig.StackOverflowThreshold, read.TraceConfig.Level });
        }
    }
}
