/*
 * Three build kinds; DEBUG is value 0 and therefore the field default.
 */
namespace net.fendenor.gaminglib.build
{
  public enum BuildType
  {
    DEBUG,
    ADHOC,
    PRODUCTION
  }

}
