/*
 * Four login phases; NOT_LOGGED_IN is 0 and therefore the default.
 */
namespace net.fendenor.ginrummy {
  public enum LoginState {
    NOT_LOGGED_IN,
    LOGIN_INPROGRESS,
    RECONNECT_INPROGRESS,
    LOGGED_IN
  };
}
