/*
 * Turns this object into a translucent grey copy of a card: it shows itself, takes the card's suit
 * and rank, and copies the card's position, rotation and scale.
 */
using net.fendenor.gaminglib.card;
using UnityEngine;
using net.fendenor.ginrummy.game;

public class Doppelganger: MonoBehaviour {
    public void Imitate(Card card) {
        gameObject.SetActive(true);
        var peakCard = GetComponent<PeakCard>();
        peakCard.Initialize(card.Suit, card.Rank);
        peakCard.SetColor(new Color(0.75f, 0.75f, 0.75f, 0.5f));
        transform.position   = card.transform.position;
        transform.rotation   = card.transform.rotation;
        transform.localScale = card.transform.localScale;

    }
}
