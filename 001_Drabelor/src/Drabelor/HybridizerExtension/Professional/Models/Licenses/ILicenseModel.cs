/*
 * Contract for creating a subscription from an email address and newsletter choice.
 */
using Hybridizer.Functions.Library;
using System.Threading.Tasks;

namespace Drabelor.HybridizerExtension.Professional.Models.Licenses
{
    public interface ILicenseModel
    {
        Task<ResponseData> CreateSubscription(string email, bool newsletter);
    }
}
