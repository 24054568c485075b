/*
 * Numbers custom service commands from 128 upward, so the first real one is 129.
 */
using System.ServiceProcess;

namespace hybridizer.developer.service
{
    public enum Commands
    {
        __PROTECTED__ = 128,
        UpdateCurrentSubscrition,
        UpdateCurrentSubscriptionSilent,
    }
}
