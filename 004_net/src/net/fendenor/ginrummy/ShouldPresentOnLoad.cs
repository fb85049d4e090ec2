/*
 * Declares a parameterless bool predicate; IWebViewPopup.LoadAndConditionalDisplayUrl takes one.
 */
namespace net.fendenor.ginrummy
{

    public delegate bool ShouldPresentOnLoad();
}
