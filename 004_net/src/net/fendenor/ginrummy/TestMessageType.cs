/*
 * Five test message kinds; Request is 0.
 */
namespace net.fendenor.ginrummy {
  public enum TestMessageType {
    Request, Response, ApplicationPaused, ApplicationResumed, Socket
  };
}
