/*
 * Two login types; FACEBOOK is 0, so an unset value reads as FACEBOOK.
 */
namespace net.fendenor.ginrummy {
  public enum LoginType {
    FACEBOOK,
    GUEST
  }
}
