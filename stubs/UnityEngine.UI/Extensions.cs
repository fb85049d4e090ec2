// Stand-in for the namespace UnityEngine.UI.Extensions (a UI add-on library), which three of the
// project's files import and take nothing from; this empty marker type lets the namespace exist.
namespace UnityEngine.UI.Extensions
{
    internal static class NamespaceMarker
    {
    }
}
