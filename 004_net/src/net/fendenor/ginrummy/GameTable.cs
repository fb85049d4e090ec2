/*
 * GameTable scales the table and its contents in X and Z by 68 times ViewUtil's screen size ratio
 * at Start, keeping Y unchanged; for example, a ratio of 1.5 gives 102. ChallengeCellData copies a
 * User's uid, name, level and chips for a challenge cell.
 */
using UnityEngine;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy {
    public class GameTable : MonoBehaviour {
        private const float DEFAULT_SCALE = 68;

        public GameObject tableContents;

        private void Start() {
            var ratio = ViewUtil.GetScreenSizeRatio();
            var scaleValue = DEFAULT_SCALE * ratio;

            gameObject.transform.localScale = new Vector3(scaleValue, gameObject.transform.localScale.y, scaleValue);
            tableContents.transform.localScale = new Vector3(scaleValue, tableContents.transform.localScale.y, scaleValue);
        }
    }

    public class ChallengeCellData {
        public long uid;
        public string name;
        public int level;
        public long chips;

        public ChallengeCellData(User user) {
            this.uid = user.uid;
            this.name = user.name;
            this.level = user.level;
            this.chips = user.chips;
        }
    }
}
