/*
 * Generates marshalling source for a project from inside a build. The task evaluates the project
 * that runs it with the requested Configuration and Platform, and gathers its Compile sources, its
 * references and the outputs of its project references. It copies those references into the
 * intermediate output directory. It then compiles the sources with the C# CodeDom compiler into a
 * separate assembly. That assembly's path, with the flavor and DLL name lists, is handed to a
 * MarshalGenerator created in its own AppDomain, which writes the output source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Reflection;
using System.CodeDom;
using System.Reflection.Emit;
using System.CodeDom.Compiler;
using Microsoft.Win32;

namespace Hybridizer.VSIntegration.BuildSatelliteTask
{
    using Parameter = System.CodeDom.CodeVariableReferenceExpression;

    public class MarshalGeneratorTask : Microsoft.Build.Utilities.Task
    {
        [Microsoft.Build.Framework.Required]
        public string OutputSourceName { set; get;  }
        [Microsoft.Build.Framework.Required]
        public string Flavors { set; get;  }
        [Microsoft.Build.Framework.Required]
        public string DllNames { set; get; }
        [Microsoft.Build.Framework.Required]
        public string Configuration { set; get; }
        [Microsoft.Build.Framework.Required]
        public string Platform { set; get; }

        /// <summary>
        /// Returns true when compilation fails, since that case is only reported as a message.
        /// Returns false only when Generate throws. Otherwise it returns Generate's result.
        /// </summary>
        public override bool Execute()
        {
            // Accepts commas, semicolons, spaces and line breaks as separators, and drops empty
            // entries, so "CUDA, AVX;" gives ["CUDA", "AVX"].
            string[] flavors = Flavors.Split(new char[] { ',', ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string[] dllNames = DllNames.Split(new char[] { ',', ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string flavor in flavors)
            {
                // The comparison is case-sensitive, so "cuda" is logged as unknown. Logging does
                // not stop the loop, and the flavors array is passed on unchanged.
                if (flavor != "CUDA" && flavor != "AVX" && flavor != "OMP" && flavor != "PHI" && flavor != "KEPLER")
                {
                    Log.LogError("Unknown flavor <{0}>, please use comma separated list", flavor);
                }
            }

            // let's evaluate list of translated code
            string projectFile = BuildEngine.ProjectFileOfTaskNode;
            // Loads the project file that invoked this task, with the task's Configuration and
            // Platform set as global properties, so the item lists below follow the current build
            // settings.
            var proj = new Microsoft.Build.Evaluation.Project(projectFile);
            proj.SetGlobalProperty("Configuration", Configuration);
            proj.SetGlobalProperty("Platform", Platform);
            proj.ReevaluateIfNecessary();
            // The ProjectInstance is a separate snapshot, so it can still be read after the
            // Project is unloaded further down.
            var instance = proj.CreateProjectInstance();

            // A relative output name is resolved against the project directory.
            var outputSource = Path.IsPathRooted(OutputSourceName) ? OutputSourceName :
                proj.DirectoryPath + Path.DirectorySeparatorChar + OutputSourceName;

            // Compile includes that are not rooted are prefixed with the project directory, so the
            // compiler receives absolute paths.
            var files = instance.Items.
                Where(pii => pii.ItemType == "Compile").
                Select(pii => Path.IsPathRooted(pii.EvaluatedInclude) ? pii.EvaluatedInclude : proj.DirectoryPath + Path.DirectorySeparatorChar + pii.EvaluatedInclude).ToArray();

            string[] refs = instance.Items.
                Where(pii => pii.ItemType == "Reference").
                Select(pii =>
                    {
                        string path = string.Empty;
                        // A HintPath wins when present, made absolute against the project
                        // directory if it is relative. Without one the include name gets ".dll"
                        // appended, so "System.Core" becomes "System.Core.dll".
                        if (!string.IsNullOrEmpty(pii.GetMetadataValue("HintPath")))
                        {
                            if (Path.IsPathRooted(pii.GetMetadataValue("HintPath")))
                            {
                                path = pii.GetMetadataValue("HintPath");
                            }
                            else
                            {
                                path = proj.DirectoryPath + Path.DirectorySeparatorChar + pii.GetMetadataValue("HintPath");

                            }
                        }
                        else
                        {
                            path = pii.EvaluatedInclude + ".dll";
                        }

                        return path;
                    }
                ).ToArray();

            List<string> referenceCollection = new List<string>();
            // Every reference path goes to the compiler. Only ones that exist as files, such as
            // resolved HintPaths, are copied. A bare "System.Core.dll" usually fails File.Exists
            // and is passed on without a copy.
            foreach (string @ref in refs)
            {
                referenceCollection.Add(@ref);
                if (System.IO.File.Exists(@ref))
                {
                    System.IO.FileInfo refFile = new System.IO.FileInfo(@ref);
                    // The file name is appended directly to IntermediateOutputPath, so
                    // "obj\Debug\" plus "Foo.dll" gives "obj\Debug\Foo.dll".
                    string targetPath = instance.GetPropertyValue("IntermediateOutputPath") + refFile.Name;
                    // An existing copy is refreshed when the reference was written after it.
                    if (!System.IO.File.Exists(targetPath) || System.IO.File.GetLastWriteTimeUtc(targetPath) < refFile.LastWriteTimeUtc)
                    {
                        System.IO.File.Copy(refFile.FullName, targetPath, true);
                    }
                }
            }

            refs = referenceCollection.ToArray();

            string[] projRefs = instance.Items.
                Where(pii => pii.ItemType == "ProjectReference").
                Select(pii =>
                {
                    return Path.IsPathRooted(pii.EvaluatedInclude) ? pii.EvaluatedInclude : proj.DirectoryPath + Path.DirectorySeparatorChar + pii.EvaluatedInclude;
                }).ToArray();
            proj.ProjectCollection.UnloadProject(proj);

            foreach (string projRef in projRefs)
            {
                // Each referenced project is evaluated with the same Configuration and Platform,
                // so its TargetPath matches the output this build uses.
                Microsoft.Build.Evaluation.Project lib = new Microsoft.Build.Evaluation.Project(projRef);
                lib.SetGlobalProperty("Configuration", Configuration);
                lib.SetGlobalProperty("Platform", Platform);
                lib.ReevaluateIfNecessary();
                Microsoft.Build.Execution.ProjectInstance libInstance = lib.CreateProjectInstance();
                lib.ProjectCollection.UnloadProject(lib);
                referenceCollection.Add(libInstance.GetPropertyValue("TargetPath"));
                System.IO.FileInfo refFile = new System.IO.FileInfo(libInstance.GetPropertyValue("TargetPath"));
                string targetPath = instance.GetPropertyValue("IntermediateOutputPath") + refFile.Name;
                if (!System.IO.File.Exists(targetPath) || System.IO.File.GetLastWriteTimeUtc(targetPath) < refFile.LastWriteTimeUtc)
                {
                    System.IO.File.Copy(refFile.FullName, targetPath, true);
                }
            }
            // Now also holds the TargetPath of every project reference, after the plain
            // references.
            refs = referenceCollection.ToArray();

            // Matches the kind of compiled assembly to the project's OutputType, so an Exe project
            // is compiled with an entry point.
            bool isExecutable = instance.GetPropertyValue("OutputType") == "Exe";
            CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp");
            TempFileCollection coll = new TempFileCollection(instance.GetPropertyValue("IntermediateOutputPath"));
            // Temporary compiler files are created in the intermediate directory and are not kept.
            coll.KeepFiles = false;
            CompilerParameters cp = new CompilerParameters(refs);
            // With a TargetPath ending in "App.exe", this gives
            // "<IntermediateOutputPath>ReflectionOnlyCompiled.App.exe", which leaves the project's
            // real output untouched.
            cp.OutputAssembly = instance.GetPropertyValue("IntermediateOutputPath") + "ReflectionOnlyCompiled." + new System.IO.FileInfo(instance.GetPropertyValue("TargetPath")).Name;
            cp.GenerateInMemory = false;
            cp.GenerateExecutable = isExecutable;
            cp.TempFiles = coll;
            cp.ReferencedAssemblies.AddRange(refs); // gives ReflectionOnly Loading
            CompilerResults res = provider.CompileAssemblyFromFile(cp, files);
            // Compile errors do not fail the task. It logs a normal-importance message that points
            // to the regular build for the diagnostics.
            if (res.Errors.HasErrors)
            {
                Log.LogMessageFromText("Compilation failed => run regular build for details", Microsoft.Build.Framework.MessageImportance.Normal);
                return true;
            }
            else
            {
                // create an appdomain for this test
                AppDomain seederAppDomain = AppDomain.CreateDomain("stubgenerator");
                // The generator is created from this task's own assembly inside the new domain.
                // Whatever it loads from the compiled assembly belongs to that domain and is
                // released when the domain is unloaded.
                MarshalGenerator generator = (MarshalGenerator)seederAppDomain.CreateInstanceFromAndUnwrap(GetType().Assembly.Location, "Hybridizer.VSIntegration.BuildSatelliteTask.MarshalGenerator");
                bool generated = false;
                try
                {
                    // Generate returns true whenever it does not throw, whether or not the
                    // generated marshalling source changed, and that becomes the task result.
                    generated = generator.Generate(res.PathToAssembly, flavors, dllNames, outputSource);
                }
                catch (System.Exception e)
                {
                    // The domain is unloaded on the failure path too, before returning false.
                    Log.LogErrorFromException(e);
                    AppDomain.Unload(seederAppDomain);
                    return false;
                }
                // Unloading happens before the result is returned, so no generator state outlives
                // the call.
                AppDomain.Unload(seederAppDomain);
                Log.LogMessageFromText(string.Format("cp.OutputAssembly = {0}", cp.OutputAssembly), Microsoft.Build.Framework.MessageImportance.Normal);
                Console.Out.WriteLine(string.Format("cp.OutputAssembly = {0}", cp.OutputAssembly));
                return generated;
            }
        }
    }
} // namespace Hybridizer.VSIntegration.BuildSatelliteTask
