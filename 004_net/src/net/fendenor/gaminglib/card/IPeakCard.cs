using UnityEngine;

namespace net.fendenor.gaminglib.card
{
    /// <summary>
    /// The drawn face of a card: which card it shows, its colour and a tint laid over it.
    /// </summary>
    public interface IPeakCard
    {
        void Initialize(SuitType suit, RankType rank);

        void SetColor(Color color);

        Color Tint { get; set; }
    }
}
