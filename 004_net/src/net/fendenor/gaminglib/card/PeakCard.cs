using UnityEngine;

namespace net.fendenor.gaminglib.card
{
    /// <summary>
    /// The face of a card on its GameObject: the card it shows, the colour set through SetColor
    /// and the tint laid over it, both white until set.
    /// </summary>
    public class PeakCard : MonoBehaviour, IPeakCard
    {
        private SuitType suit;
        private RankType rank;
        private Color color = Color.white;
        private Color tint = Color.white;

        public void Initialize(SuitType suit, RankType rank)
        {
            this.suit = suit;
            this.rank = rank;
            gameObject.name = rank + " of " + suit;
        }

        public void SetColor(Color color)
        {
            this.color = color;
        }

        public Color Tint
        {
            get { return tint; }
            set { tint = value; }
        }
    }
}
