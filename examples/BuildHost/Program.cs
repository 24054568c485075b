using System;
using System.Collections.Generic;
using Microsoft.Build.Execution;
using Microsoft.Build.Logging;

namespace BuildHost
{
    /// <summary>
    /// Does MSBuild's part for a project that uses the task: builds the project file named by the
    /// argument in this process, and exits 0 on success, 1 otherwise.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // The engine looks for its tools beside the executable that this variable names.
            Environment.SetEnvironmentVariable("MSBUILD_EXE_PATH", typeof(Program).Assembly.Location);
            var parameters = new BuildParameters { Loggers = new[] { new ConsoleLogger() } };
            var request = new BuildRequestData(args[0], new Dictionary<string, string>(), null, new string[0], null);
            BuildResult result = BuildManager.DefaultBuildManager.Build(parameters, request);
            return result.OverallResult == BuildResultCode.Success ? 0 : 1;
        }
    }
}
