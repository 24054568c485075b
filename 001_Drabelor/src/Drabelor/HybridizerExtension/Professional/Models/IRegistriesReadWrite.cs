/*
 * Licensing state store: subscription id and email can be written, while machine id, license data
 * and expiry are read-only.
 */
using System;

namespace Drabelor.HybridizerExtension.Professional.Models
{
    public interface IRegistriesReadWrite
    {
        string SubscriptionId { set; get; }
        string MachineId { get; }
        string License { get; }
        string Email { set; get; }
        DateTime LicenseValidTo { get; }
        string LicenseName { get; }
    }
}
