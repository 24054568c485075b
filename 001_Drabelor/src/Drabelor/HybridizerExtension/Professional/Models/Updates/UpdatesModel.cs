/*
 * Fetches the latest-version record with a GET through the injected executor and returns it
 * parsed.
 */
using hybridizer.developer.service;
using System;
using System.Threading.Tasks;
using static hybridizer.developer.service.QueryLicenseResponse;

namespace Drabelor.HybridizerExtension.Professional.Models.Updates
{
    public class UpdatesModel : IUpdatesModel
    {
        private IWebRequestExecutor _webRequestExecutor;
        public UpdatesModel(IWebRequestExecutor webRequestExecutor)
        {
            _webRequestExecutor = webRequestExecutor;
        }

        private const string azure_function_url = "https://build-info.example/api/HybridizerEssentialsUpdates?code=<FUNCTION_KEY>";

        public async Task<ResponseData> GetLatestVersion()
        {
            // A set HYBRIDIZER_UPDATES_URL environment variable overrides the built-in endpoint;
            // only an unset one falls back to the constant.
            return await _webRequestExecutor.GetAsync<ResponseData>(Environment.GetEnvironmentVariable("HYBRIDIZER_UPDATES_URL") ?? azure_function_url);
        }
    }
}
