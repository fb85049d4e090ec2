/*
 * Static helpers for Unity images. They detect JPEG, PNG or GIF from the first two bytes of data,
 * turn bytes into a UI sprite, copy an atlased sprite's region into its own texture, and clear a
 * texture outside a circle.
 */
using System;
using UnityEngine;

namespace net.fendenor.gaminglib.image
{
    /// <summary>
    ///     Image utility class.
    /// </summary>
    public class ImageUtil
    {
        public enum ImageType
        {
            NONE = 0,
            JPEG = 1,
            GIF = 2,
            PNG = 3
        }

        /// <summary>
        /// Only the first two bytes of each signature are kept, and GetImageType compares nothing
        /// further.
        /// </summary>
        private static readonly byte[] GIF_HEADER = {0x47, 0x49};

        private static readonly byte[] JPG_HEADER = {0xFF, 0xD8};

        private static readonly byte[] PNG_HEADER = {0x89, 0x50};

        public ImageUtil() {}

        public static Sprite ByteArrayToSprite(UnityEngine.UI.Image image, byte[] data) {
            // The preferred size is only a starting size, since LoadImage resizes the texture to
            // the decoded image. The sprite covers the whole texture with its pivot at the
            // bottom-left corner.
            var texture = new Texture2D((int)image.preferredWidth, (int)image.preferredHeight);
            texture.LoadImage(data);
            return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero, image.pixelsPerUnit);
        }

        public static Texture2D RoundCrop(Texture2D sourceTexture) {
            var sourceTextureWidth = sourceTexture.width;
            var sourceTextureHeight = sourceTexture.height;
            // Radius is half the shorter side. Example: 100x60 gives radius 30 and center (50,30);
            // pixel (50,0) is at distance 30, not below it, so it becomes clear, as do all
            // corners.
            var radius = sourceTextureWidth < sourceTextureHeight
                ? sourceTextureWidth / 2f
                : sourceTextureHeight / 2f;

            var centerX = sourceTextureWidth / 2f;
            var centerY = sourceTextureHeight / 2f;
            var center = new Vector2(centerX, centerY);

            var rawColors = sourceTexture.GetPixels(0, 0, sourceTextureWidth, sourceTextureHeight);
            var newColors = new Color[sourceTextureWidth * sourceTextureHeight];
            // The source texture is destroyed once its pixels are copied, so the caller must not
            // use it afterwards.
            UnityEngine.Object.Destroy(sourceTexture);

            for (int y = 0; y < sourceTextureHeight; y++) {
                for (int x = 0; x < sourceTextureWidth; x++) {
                    // Row-major index, matching the order GetPixels returns and SetPixels takes;
                    // distance is measured from each pixel's integer coordinates.
                    var index = y * sourceTextureWidth + x;
                    var distance = Vector2.Distance(new Vector2(x, y), center);
                    if (distance < radius) {
                        newColors[index] = rawColors[index];
                    } else {
                        newColors[index] = Color.clear;
                    }
                }
            }

            var croppedTexture = new Texture2D(sourceTextureWidth, sourceTextureHeight);
            croppedTexture.SetPixels(newColors);
            croppedTexture.Apply();
            return croppedTexture;
        }

        public static Texture2D TextureFromSprite(Sprite sprite)
        {
            // Only width is compared. A sprite spanning its texture's width returns that shared
            // texture itself, not a copy; otherwise its textureRect region is copied into a new
            // texture.
            if (sprite.rect.width != sprite.texture.width) { // atlased sprites fix. http://answers.unity3d.com/questions/318830/how-to-wrap-a-texture-arround-a-button-or-image-in.html
                var newText = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
                var newColors = sprite.texture.GetPixels((int)sprite.textureRect.x, (int)sprite.textureRect.y, (int)sprite.textureRect.width, (int)sprite.textureRect.height);
                newText.SetPixels(newColors);
                newText.Apply();
                return newText;
            }
            return sprite.texture;
        }

        /// <summary>
        ///     Gets the type of the image from the stream.
        /// </summary>
        /// <returns>The image type.</returns>
        /// <param name="bytes">Bytes.</param>
        public static ImageType GetImageType(byte[] bytes)
        {
            // At least three bytes are needed, so a two-byte array gives NONE. The checks run
            // JPEG, PNG, GIF and the first match wins.
            if (bytes == null || bytes.Length <= 2) {
                return ImageType.NONE;
            }

            if ((bytes[0] == JPG_HEADER[0]) && (bytes[1] == JPG_HEADER[1])) {
                return ImageType.JPEG;
            }
            
            if (bytes[0] == PNG_HEADER[0] && bytes[1] == PNG_HEADER[1]) {
                return ImageType.PNG;
            }

            if ((bytes[0] == GIF_HEADER[0]) && (bytes[1] == GIF_HEADER[1])) {
                return ImageType.GIF;
            }
            return ImageType.NONE;
        }
    }
}
