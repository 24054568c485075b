/*
 * Custom service command codes, all within the 128 to 255 range Windows allows.
 */
namespace hybridizer.developer.service
{
    public enum Commands
    {
        __PROTECTED__ = 128,
        UpdateCurrentSubscrition = 129,
        UpdateCurrentSubscriptionSilent = 130
    }
}
