// A stand-in for the outside library Stripe (billing; the served Stripe.net has neither member
// the project calls), holding only the members the project calls: the card type that
// ManageSubscriptionViewModel holds. No card is ever verified or charged.
namespace Stripe
{
    /// <summary>
    /// A payment card; the project reads none of its fields.
    /// </summary>
    public class SourceCard
    {
    }
}
