namespace net.fendenor.ginrummy.analytics
{
  /// <summary>
  /// Attribution and analytics backend.
  /// </summary>
  public interface IAnalyticsService
  {
    void StartServiceInMode();
    /// <summary>
    /// With onlyFirstTime set, the event is meant to be sent once per install.
    /// </summary>
    void TrackEvent(string key, string amount = null, string currency = null, string transactionId = null, bool onlyFirstTime = false);
    string GetDeepLinkUrl();
    /// <summary>
    /// Sends a named event to the analytics facade; level and value are whole numbers as text.
    /// </summary>
    void SendEvent(string eventName, string level, string value, string step = null, string id = null, string type = null, string customData = null);
  }
}
