/*
 * Tournament button states with explicit codes from Hidden 0 to Disabled 8.
 */
namespace net.fendenor.ginrummy.tournament
{
  public enum ButtonState
  {
    Hidden = 0,
    Join = 1,
    Play = 2,
    CancelSearch = 3,
    NotEnoughChips = 4,
    Collect = 5,
    ClaimGift = 6,
    LowLevel = 7,
    Disabled = 8
  }
}
