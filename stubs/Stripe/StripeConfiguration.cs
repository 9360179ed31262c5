// A stand-in for the outside library Stripe (billing; the served Stripe.net has neither member
// the project calls), holding only those members. It charges nothing and reaches no server:
// nothing here is ever paid.
namespace Stripe
{
    /// <summary>
    /// Process-wide Stripe settings.
    /// </summary>
    public static class StripeConfiguration
    {
        internal static string ApiKey { get; private set; }

        /// <summary>
        /// Keeps the secret key; nothing else happens.
        /// </summary>
        public static void SetApiKey(string newApiKey)
        {
            ApiKey = newApiKey;
        }
    }
}
