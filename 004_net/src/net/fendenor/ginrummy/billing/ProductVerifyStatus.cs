/*
 * Verification outcomes with explicit codes: RETRY -1, FAIL 0, SUCCESS 1, ALREADY_SUCCESS 2.
 */
namespace net.fendenor.ginrummy.billing
{

  public enum ProductVerifyStatus
  {
    RETRY = -1,
    FAIL = 0,
    SUCCESS = 1,
    ALREADY_SUCCESS = 2
  }
}
