/*
 * Two help panel tabs; Feedback is 0 and FAQ is 1.
 */
namespace net.fendenor.ginrummy
{
    public enum HelpTabType
    {
        Feedback,
        FAQ
    }
}
