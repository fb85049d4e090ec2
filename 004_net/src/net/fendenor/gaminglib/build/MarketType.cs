/*
 * Two store targets; GooglePlay is 0, so an unset field reads as GooglePlay.
 */
namespace net.fendenor.gaminglib.build
{

  public enum MarketType
  {
    GooglePlay,
    Amazon
  }

}
