// Stand-in for Prime31's SwipeDirection (a touch-gesture plug-in's enum), with the directions the
// project names.
namespace Prime31
{
    public enum SwipeDirection
    {
        left,
        right
    }
}
