/*
 * Takes over a player's dealt cards for a meld transition. Pool cards copy the first ten player
 * cards' indices and world poses, and the container slides down. The pool's indices are then
 * checked against the expected list and repaired. Finally the cards are reordered to follow that
 * list and animated into the recorded slots. PrepareForTransition runs these steps in that order
 * and writes a step-numbered trace to a log buffer; Reset hides the pool and restores the canvas
 * and container.
 */
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;
using Time = UnityEngine.Time;

namespace net.fendenor.ginrummy
{
    public class MeldCardContainer : MonoBehaviour
    {
        private const float TRANSITION_DURATION = 0.75f;
        private const float PLAYER_CARDS_DELTA_Y = -150;

        /// <summary>
        /// Serves as the meld canvas plane distance, the slot array size and the number of cards
        /// Adopt copies, so premadeCards and the incoming player cards each need at least ten
        /// entries.
        /// </summary>
        private const int MELD_PLANE_DISTANCE = 10;

        public readonly Vector3 SHADOW_OFFSET = new Vector3(-0.17f, 0, -0.012f);

        public RectTransform container;

        /// <summary>
        /// Slot i's local pose as captured by Adopt; InvalidateCardPositions animates whichever
        /// card ends up at index i toward it.
        /// </summary>
        private readonly Vector3[] rotation = new Vector3[MELD_PLANE_DISTANCE];
        private readonly Vector3[] position = new Vector3[MELD_PLANE_DISTANCE];
        public Card[] premadeCards;
        private int[] expectedIndices;

        private readonly StringBuilder logStringBuilder = new StringBuilder();
        public readonly StringBuilder extraLogStringBuilder = new StringBuilder();

        public void PrepareForTransition(Card[] cards, List<int> expected)
        {
            LogPlayerCards(cards, expected, 0);

            // Copied before anything else because Validate and Reorder read only this array, not
            // the caller's list.
            expectedIndices = expected.ToArray();

            Adopt(cards);
            LogPlayerCards(cards, expected, 1);
            // Only starts the slide coroutine, so validation and reordering run while the
            // container is still moving.
            SlideDown();
            LogPlayerCards(cards, expected, 2);
            Validate();

            LogPlayerCards(cards, expected, 3);
            Reorder();
        }

        public void Adopt(Card[] playerCards)
        {
            container.parent.GetComponent<Canvas>().planeDistance = MELD_PLANE_DISTANCE;
            
            for (var i = 0; i < MELD_PLANE_DISTANCE; i++)
            {
                Card card = premadeCards[i];
                card.gameObject.SetActive(true);
                card.Initialize(playerCards[i].RawIndex);
                card.InstanceClickable = false;
                card.SetShadowOffset(SHADOW_OFFSET);
                // The world pose is copied before reparenting; the parent setter keeps world pose,
                // so the saved local values mark where each player card sat relative to the
                // container.
                card.transform.position = playerCards[i].transform.position;
                card.transform.rotation = playerCards[i].transform.rotation;
                card.transform.localScale = Vector3.one * 80;
                card.transform.parent = container;
                card.Highlight = CardModel.HighlightType.NORMAL;
                position[i] = card.transform.localPosition;
                rotation[i] = card.transform.localEulerAngles;
            }
        }

        public void SlideDown()
        {
            Vector2 current = container.anchoredPosition;
            // Subtracting current's own coordinates cancels them, so the target is always (0,
            // -150): current (20, 30) gives (20, 30) - (20, 180) = (0, -150).
            Vector2 destination = current - new Vector2(current.x, current.y - PLAYER_CARDS_DELTA_Y);
            var sourceToDestination = new PeakCoroutine(f =>
            {
                container.anchoredPosition = Vector2.Lerp(current, destination, f);
            });
            StartCoroutine(ViewUtil.BaseCoroutine(sourceToDestination, TRANSITION_DURATION));
        }

        public void Validate()
        {
            var premadeIndices = premadeCards.Select(card => card.RawIndex).ToArray();

            var duplicated = premadeIndices
                .GroupBy(x => x)
                .Where(g => g.Count() > 1)
                .Select(y => y.Key)
                .ToArray();

            // Premade {3, 5, 5} against expected {3, 5, 8}: Except yields nothing, the duplicate 5
            // is appended, so unexpected is {5} and missing is {8}.
            int[] unexpected = premadeIndices.Except(expectedIndices).ToArray();
            unexpected = unexpected.Concat(duplicated).ToArray();
            int[] expected = expectedIndices.Except(premadeIndices).ToArray();
            
            // Repair happens only when both lists are non-empty, pairing them by position so
            // unexpected[i] becomes expected[i]; GetPlayerCard picks the first card with that
            // index.
            if (unexpected.Count() != 0 && expected.Count() != 0)
            {
                for (int i = 0; i < unexpected.Count(); i++)
                {
                    Card card = GetPlayerCard(unexpected[i]);
                    card.Initialize(expected[i]);
                }
            }
        }

        public void Reorder()
        {
            var tempCards = new Card[premadeCards.Length];
            
            for (int i = 0; i < premadeCards.Length; i++)
            {
                // Passing tempCards skips cards already placed, so two cards sharing an index fill
                // separate slots.
                tempCards[i] = GetPlayerCard(expectedIndices[i], tempCards);
            }
            
            premadeCards = tempCards;
            
            InvalidateCardPositions();
        }

        /// <summary>
        /// Linear search; throws ArgumentException when no unplaced card carries rawIndex, which
        /// stops Reorder if an expected index is still absent.
        /// </summary>
        public Card GetPlayerCard(int rawIndex, Card[] tempCards = null)
        {
            for (var index = 0; index < premadeCards.Length; index++)
            {
                if (premadeCards[index].RawIndex == rawIndex)
                {
                    if (tempCards == null || !tempCards.Contains(premadeCards[index]))
                        return premadeCards[index];
                }
            }
            throw new ArgumentException("Could not find player card : " + rawIndex);
        }

        private void InvalidateCardPositions()
        {
            var remainingDuration = 1f;
            for (var index = 0; index < premadeCards.Length; index++)
            {
                var card = premadeCards[index];
                if (card == null || card.transform.position.Equals(position[index])) continue;
                // Staggers depth by new array order, e.g. index 3 gets z -0.003, before the
                // one-second move and rotation.
                card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, index * -0.001f);
                card.Move(position[index], remainingDuration);
                card.Rotate(rotation[index], remainingDuration);
            }
        }

        public void Reset()
        {
            expectedIndices = null;
            container.anchoredPosition = Vector2.zero;
            container.parent.GetComponent<Canvas>().planeDistance = 35;
            for (var i = 0; i < premadeCards.Length; i++)
            {
                Card card = premadeCards[i];
                // Keeps every pool card under the container, hidden until Adopt activates it
                // again.
                card.transform.SetParent(container);
                card.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Appends and never clears; a null input ends the entry after naming it.
        /// </summary>
        private void LogPlayerCards(Card[] playerCards, List<int> userCards, int step)
        {
            logStringBuilder.Append("Step: ").Append(step).Append(" ");
            if (playerCards == null)
            {
                logStringBuilder.Append("playerCards is null");
                return;
            }
            else if (userCards == null)
            {
                logStringBuilder.Append("userCards is null");
                return;
            }
            else if (premadeCards == null)
            {
                logStringBuilder.Append("premadeCards is null");
                return;
            }
            logStringBuilder.Append("playerCards : ");
            for (int i = 0; i < playerCards.Length; i++)
            {
                var playerCard = playerCards[i];
                logStringBuilder.Append(playerCard == null ? " null " : " " + playerCard.RawIndex);
            }

            logStringBuilder.Append(" premadeCards : ");
            for (int i = 0; i < premadeCards.Length; i++)
            {
                var playerCard = premadeCards[i];
                logStringBuilder.Append(playerCard == null ? " null " : " " + playerCard.RawIndex);
            }

            logStringBuilder.Append(" userCards : ");
            for (int i = 0; i < userCards.Count; i++)
            {
                logStringBuilder.Append(" ").Append(userCards[i]);
            }

            logStringBuilder.Append(" ");
        }

        public void ResetLogs()
        {
            // Length 0 empties each builder, then Capacity 0 lets it release its buffer.
            logStringBuilder.Length=0;
            logStringBuilder.Capacity = 0;
            extraLogStringBuilder.Length=0;
            extraLogStringBuilder.Capacity = 0;
        }

        public string GetLogString()
        {
            return logStringBuilder + " ExtraLogs: " + extraLogStringBuilder;
        }
    }
}
