// Stand-in for DOTween's (DG.Tweening) enums and callback delegate: the eases, loop types and
// rotate mode that the game names, and TweenCallback.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        OutQuad,
        OutCubic,
        InOutCubic,
        InQuart,
        InExpo,
        InCirc,
        OutCirc,
        InBack,
        OutBack,
        InOutBack,
        OutBounce,
        OutElastic
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum RotateMode
    {
        Fast
    }
}
