/*
 * Declares a notification service that starts, shows local notifications, and reads typed data by
 * key once HasData is set.
 */
namespace net.fendenor.ginrummy.analytics
{
  public interface INotificationService
  {
    void StartService();
    void ShowLocalNotification(string title, string message);
    bool HasData { get; }
    T GetData<T>(string key);
  }
}
