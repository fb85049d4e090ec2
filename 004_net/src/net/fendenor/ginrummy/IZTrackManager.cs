/*
 * Declares the event-tracking facade. Besides Initialize and OnUserAuthenticated, it has one
 * sender per event area, covering game flow, chests, tournaments, ads, purchases, offers,
 * settings, login, notifications and A/B tests. All senders but SendLevelUpEvent take a Taxonomy,
 * most add an int, and 14 of the 22 add a string such as a game id, ad id, price or version.
 */
using Wellezo.Dravalin.Services.Track;

namespace net.fendenor.ginrummy
{
  public interface IZTrackManager
  {
    void Initialize();
    void OnUserAuthenticated();
    void SendGameEndEvent( int value, Taxonomy taxonomy, string attribute );
    void SendTournamentEvent( int value, Taxonomy taxonomy, string attribute );
    void SendChestEvent( int value, Taxonomy taxonomy, string attribute );
    void SendGameStartEvent( int bet, Taxonomy taxonomy, string gameId );
    void SendAdMonetizationEvent( int reward, Taxonomy taxonomy, string adId );
    void SendFeatureEvent( int level, Taxonomy taxonomy, string attribute );
    void SendLuckySpinEvent( int eventId, Taxonomy taxonomy );
    void SendInboxEvent( int amount, Taxonomy taxonomy );
    void SendABTestEvent( int level, Taxonomy taxonomy, string version );
    /// <summary>
    /// value is int?, so a settings event can be sent with no number at all.
    /// </summary>
    void SendSettingsEvent( int? value, Taxonomy taxonomy );
    /// <summary>
    /// price is passed as a string rather than a number.
    /// </summary>
    void SendPurchaseEvent( int amount, Taxonomy taxonomy, string price );
    void SendOfferEvent( int amount, Taxonomy taxonomy );
    void SendAdPerformanceEvent( Taxonomy taxonomy, string reward );
    void SendFraudCheckEvent( int level, Taxonomy taxonomy );
    void SendLoginEvent( int level, Taxonomy taxonomy );
    void SendNotificationEvent( Taxonomy taxonomy, string attribute );
    void SendFirstUserEvent( Taxonomy taxonomy, string uniqueId );
    /// <summary>
    /// The only sender whose sole argument is a Taxonomy.
    /// </summary>
    void SendMessageEvent( Taxonomy taxonomy );
    void SendRoundEndEvent( Taxonomy taxonomy, string gameId );
    void SendWinStreakRecoverEvent( int value, Taxonomy taxonomy, string attribute );
    void SendClickEvent( int value, Taxonomy taxonomy );
    /// <summary>
    /// The only sender without a Taxonomy; the level arrives as a string.
    /// </summary>
    void SendLevelUpEvent( string level );
  }
}
