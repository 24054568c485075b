/*
 * Parsed reply from subscription creation: a status code plus, under data, the new subscription
 * id.
 */
using Hybridizer.Functions.Library;

namespace Drabelor.HybridizerExtension.Professional.Models.Licenses
{
    public class ResponseData
    {
        public StatusCode Status { get; set; }
        public Data data { get; set; }
        public class Data
        {
            public string SubscriptionId { get; set; }
        }
    }
}
