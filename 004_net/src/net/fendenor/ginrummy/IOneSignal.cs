/*
 * Wraps the OneSignal push SDK behind an interface. Init takes an app id, a Google project number
 * and an opened-notification delegate. Tags can then be sent, deleted singly or in bulk, and read
 * asynchronously. Device ids arrive through a callback.
 */
using System.Collections.Generic;
namespace net.fendenor.ginrummy
{
  public interface IOneSignal
  {
    void Init( string appId, string googleProjectNumber, OneSignal.NotificationOpened NotificationDelegate );
    void SendTag( string tagName, string tagValue );
    void SendTags( Dictionary<string, string> tags );
    void DeleteTag( string key );
    void DeleteTags( IList<string> keys );
    void GetTags( OneSignal.TagsReceived tagsReceivedDelegate );
    void GetIdsAvailable( OneSignal.IdsAvailableCallback inIdsAvailableDelegate );
  }
}
