/*
 * Creates a subscription by posting the email and newsletter flag as JSON through the injected
 * executor and returning the parsed reply.
 */
using Hybridizer.Functions.Library;
using System;
using System.Threading.Tasks;

namespace Drabelor.HybridizerExtension.Professional.Models.Licenses
{
    public class LicenseModel : ILicenseModel
    {
        private IWebRequestExecutor _webRequestExecutor;

        public LicenseModel(IWebRequestExecutor webRequestExecutor)
        {
            _webRequestExecutor = webRequestExecutor;
        }

        private const string create_subscription_url = "https://payment-api.example/api/CreateTrialSubscription?code=<FUNCTION_KEY>";

        public async Task<ResponseData> CreateSubscription(string email, bool newsletter)
        {
            // A set HYBRIDIZER_PAYMENT_URL environment variable replaces the built-in endpoint;
            // only an unset variable (null) falls back to the constant.
            return await _webRequestExecutor.PostAsync<ResponseData, PostData>(Environment.GetEnvironmentVariable("HYBRIDIZER_PAYMENT_URL") ?? create_subscription_url, new PostData() { email = email, newsletter = newsletter });
        }        
    }
}
