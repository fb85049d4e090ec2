/*
 * Enumerates eleven payment provider identifiers, numbered implicitly from 0 (Android) to 10
 * (Tmobile) in declaration order.
 */
namespace Wellezo.Dravalin.Services.Track
{
    public enum Provider
    {
        Android,
        Att,
        FbCredits,
        GameCard,
        GlobalCollect,
        Itunes,
        Offerpal,
        Paymentech,
        PaypalEco,
        Sprint,
        Tmobile
    }
}
