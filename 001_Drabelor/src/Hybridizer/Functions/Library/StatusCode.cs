namespace Hybridizer.Functions.Library
{
    /// <summary>
    /// Status code of response
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// Operation successfully completed
        /// </summary>
        OK = 0,

        /// <summary>
        /// The customer exists already - nothing to do - is normal.
        /// </summary>
        CustomerAlreadyExisting = 1,

        /// <summary>
        /// Customer not found.
        /// </summary>
        CustomerNotFound = 2,

        /// <summary>
        /// The customer exists multiple times. Talk to a human being.
        /// </summary>
        CustomerDuplicate = 3,

        /// <summary>
        /// The license is not found.
        /// </summary>
        SubscriptionNotFound = 4,

        /// <summary>
        /// The license is expired.
        /// </summary>
        SubscriptionExpired = 5
    }
}
