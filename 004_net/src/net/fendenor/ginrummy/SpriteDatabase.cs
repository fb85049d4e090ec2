/*
 * Asset holding a serialized name-to-sprite map; lookups by int or string return the matching
 * sprite, or null when the name is empty or not present.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    [CreateAssetMenu(menuName = "Custom/SpriteDatabase")]
    public class SpriteDatabase : ScriptableObject
    {
        [SerializeField]
        private StringSpriteDictionary dictionary;

        public Sprite GetSprite(int id) {
            // An id of 7 looks up the key "7".
            return GetSprite(id.ToString());
        }

        public Sprite GetSprite(string spriteName) {
            if (string.IsNullOrEmpty(spriteName)) {
                return null;
            }
            Sprite sprite;
            if (dictionary.TryGetValue(spriteName, out sprite)) {
                return sprite;
            }
            return null;
        }
    }
}
