/*
 * Contract for fetching the latest published version, its description and download link.
 */
using hybridizer.developer.service;
using System.Threading.Tasks;
using static hybridizer.developer.service.QueryLicenseResponse;

namespace Drabelor.HybridizerExtension.Professional.Models.Updates
{
    public interface IUpdatesModel
    {
        Task<ResponseData> GetLatestVersion();
    }
}
