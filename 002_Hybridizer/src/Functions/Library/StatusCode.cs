namespace Hybridizer.Functions.Library
{
    /// <summary>
    /// Values count up from 0 in declaration order, so add new members at the end to keep existing
    /// numbers.
    /// </summary>
    public enum StatusCode
    {
        OK = 0,              // All went as expected
        CustomerAlreadyExisting,  // Client already exists, you don't need to create it again
        CustomerNotFound,         // Client does not exist
        CustomerDuplicate, // There exist two clients with the exact same information, please delete duplicates
        SubscriptionNotFound,  //No license for this user's client
        SubscriptionExpired,   // license is present but expired
    }
}
