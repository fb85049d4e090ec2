/*
 * Maps quest mission ids to sprites assigned in the inspector, and separately exposes the check
 * and cross sprites used for quest state.
 */
using UnityEngine;

namespace net.fendenor.ginrummy.wheeloffortune
{
    public class WheelOfFortuneIcons : MonoBehaviour
    {
        [SerializeField]
        private Sprite cross;
        [SerializeField]
        private Sprite gin;
        [SerializeField]
        private Sprite noGin;
        [SerializeField]
        private Sprite jackpot;
        [SerializeField]
        private Sprite check;
        [SerializeField]
        private Sprite twentyFourPlus;
        [SerializeField]
        private Sprite levelUp;
        [SerializeField]
        private Sprite noPickFromPile;
        [SerializeField]
        private Sprite playGame;
        [SerializeField]
        private Sprite room;
        [SerializeField]
        private Sprite score;
        [SerializeField]
        private Sprite top25;
        [SerializeField]
        private Sprite undercut;
        [SerializeField]
        private Sprite noUndercut;
        [SerializeField]
        private Sprite win3Games;
        [SerializeField]
        private Sprite experience;
        [SerializeField]
        private Sprite defaultIcon;

        /// <summary>
        /// Several ids share one sprite; for example, 203, 303 and 503 all give the room icon, and
        /// 302, 602 and 605 give the jackpot icon. Any id not listed returns defaultIcon.
        /// </summary>
        public Sprite GetSprite(int missionId, string missionData)
        {
            switch (missionId)
            {
                case 101:
                    return gin;
                case 102:
                    // Id 102 explicitly returns null rather than the default icon, so callers
                    // receive no sprite for it.
                    return null;
                case 103:
                    return noUndercut;
                case 203:
                case 303:
                case 503:
                    return room;
                case 201:
                case 301:
                case 601:
                case 604:
                    return playGame;
                case 202:
                    return experience;
                case 302:
                case 602:
                case 605:
                    return jackpot;
                case 401:
                    return noGin;
                case 402:
                    return noPickFromPile;
                case 403:
                    return undercut;
                case 404:
                    return score;
                case 405:
                    return twentyFourPlus;
                case 501:
                    return win3Games;
                case 502:
                    return levelUp;
                case 603:
                    return top25;
                default:
                    return defaultIcon;
            }
        }

        /// <summary>
        /// The check and cross sprites are returned as they are, independent of any mission id.
        /// </summary>
        public Sprite GetCheckSprite()
        {
            return check;
        }

        public Sprite GetCrossSprite()
        {
            return cross;
        }
    }
}
