/*
 * Contract for CUDA toolkit discovery, so callers can swap the lookup.
 */
using System.Collections.Generic;

namespace Drabelor.HybridizerExtension.Professional.Models.CUDA
{
    public interface ICUDAVersionsModel
    {
        List<CUDAVersion> GetCUDAVersions();
    }
}
