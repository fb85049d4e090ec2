/*
 * Four device targets, numbered implicitly from Android at 0 to Iphone at 3.
 */
namespace net.fendenor.gaminglib.build
{

  public enum DeviceType
  {
    Android,
    Amazon,
    Ipad,
    Iphone
  }

}
