/*
 * Builds the list of installed CUDA toolkits by reading one environment variable per supported
 * version and keeping those whose folder exists. The host IDE version, read through the injected
 * package model, decides whether 8.0 is offered. The result is in ascending order (8.0, 9.0, 9.1),
 * or empty when none is found.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Drabelor.HybridizerExtension.Professional.Models.CUDA
{
    public class CUDAVersionsModel : ICUDAVersionsModel
    {
        private IVsPackageModel _vsPackageModel;
        public CUDAVersionsModel(IVsPackageModel vsPackageModel)
        {
            _vsPackageModel = vsPackageModel;
        }
        public List<CUDAVersion> GetCUDAVersions()
        {
            var versions = new List<CUDAVersion>();

            var path_v8_0 = Environment.GetEnvironmentVariable("CUDA_PATH_V8_0");

            var vsVersion = _vsPackageModel.VisualStudioVersion;

            // Directory.Exists returns false for a null path, so an unset variable just skips that
            // version; 8.0 is also left out when the host reports "15.0".
            if (Directory.Exists(path_v8_0) && vsVersion != "15.0")
            {
                versions.Add(new CUDAVersion80(path_v8_0));
            }

            var path_v9_0 = Environment.GetEnvironmentVariable("CUDA_PATH_V9_0");


            if (Directory.Exists(path_v9_0))
            {
                versions.Add(new CUDAVersion90(path_v9_0));
            }

            var path_v9_1 = Environment.GetEnvironmentVariable("CUDA_PATH_V9_1");

            if (Directory.Exists(path_v9_1))
            {
                versions.Add(new CUDAVersion91(path_v9_1));
            }

            return versions;
        }
    }
}
