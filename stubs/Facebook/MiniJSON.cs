// Stand-in for the namespace Facebook.MiniJSON (the Facebook SDK's JSON helper), which one of
// the project's files imports and takes nothing from; this empty marker type lets it exist.
namespace Facebook.MiniJSON
{
    internal static class NamespaceMarker
    {
    }
}
