/*
 * Converts the sprites found under a Resources path into normalized texture coordinates keyed by
 * sprite name. Each path's result is cached in a static dictionary, so later calls skip loading.
 */
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.gaminglib.util {

    public class AtlasParser {

        private static Dictionary<string, Dictionary<string, SpriteInfo>> mainDictionary = new Dictionary<string, Dictionary<string, SpriteInfo>>();

        public static Dictionary<string, SpriteInfo> GetOffsets(string path) {
            Dictionary<string, SpriteInfo> parsedAtlas;
            if (!mainDictionary.TryGetValue(path, out parsedAtlas)) {
                parsedAtlas = Parse(path);
                mainDictionary[path] = parsedAtlas;
            }
            return parsedAtlas;
        }

        private static Dictionary<string, SpriteInfo> Parse(string path) {
            var sprites = Resources.LoadAll<Sprite>(path);
            var dict = new Dictionary<string, SpriteInfo>();
            for (int i = 0; i < sprites.Length; i++) {
                var sprite = sprites[i];
                // Dividing the rect corners by the texture size gives 0..1 coordinates; for
                // example, xMin 64 on a 256-wide texture gives 0.25.
                var uv1 = sprite.rect.xMin / sprite.texture.width;
                var uv2 = sprite.rect.yMin / sprite.texture.height;
                var uv3 = sprite.rect.xMax / sprite.texture.width;
                var uv4 = sprite.rect.yMax / sprite.texture.height;
                // Add throws if two sprites under the path share a name.
                dict.Add(sprite.name, new SpriteInfo(new Vector2(uv1, uv2), new Vector2(uv3, uv4)));
            }
            return dict;
        }
    }

    /// <summary>
    /// Holds the minimum corner (uv1) and maximum corner (uv2) of a sprite's rect in texture
    /// coordinates.
    /// </summary>
    public struct SpriteInfo {

        public Vector2 uv1;

        public Vector2 uv2;

        public SpriteInfo(Vector2 uv1, Vector2 uv2) {
            this.uv1 = uv1;
            this.uv2 = uv2;
        }
    }
}
