/*
 * Converts between Unity image types: it decodes encoded bytes into a sprite sized after a UI
 * Image, masks a texture to a centred circle, and copies a sprite's region into its own texture.
 * The methods are static and share no state. Each one creates a new Texture2D, except
 * TextureFromSprite, which returns the sprite's own texture when the sprite spans the full texture
 * width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.gaminglib.util
{
    public class ImageUtil
    {
        public static Sprite ByteArrayToSprite(Image image, byte[] data)
        {
            // The starting size comes from the Image's preferred size, truncated to int; LoadImage
            // then resizes the texture to the decoded data, so the rect below uses the loaded
            // width and height.
            var texture = new Texture2D((int) image.preferredWidth, (int) image.preferredHeight);
            texture.LoadImage(data);

            // A zero pivot puts the sprite origin at its bottom-left corner, and the sprite takes
            // its pixels-per-unit from the Image.
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero, image.pixelsPerUnit);
        }

        public static Texture2D RoundCrop(Texture2D sourceTexture)
        {
            int sourceTextureWidth = sourceTexture.width;
            int sourceTextureHeight = sourceTexture.height;
            // The radius is half the shorter side, so a 200x100 texture gives a circle of radius
            // 50.
            float minDimension = sourceTextureWidth < sourceTextureHeight ? sourceTextureWidth / 2f : sourceTextureHeight / 2f;

            // Pixels are measured from their integer column and row, not from their centres.
            float imageCenterPositionX = sourceTextureWidth / 2f;
            float imageCenterPositionY = sourceTextureHeight / 2f;
            Vector2 imageCenterPosition = new Vector2(imageCenterPositionX, imageCenterPositionY);

            var sourcePixels = sourceTexture.GetPixels(0, 0, sourceTextureWidth, sourceTextureHeight);
            var destinationPixels = new Color[sourceTextureWidth * sourceTextureHeight];
            for (int rowIndex = 0; rowIndex < sourceTextureHeight; rowIndex++)
            {
                for (int columnIndex = 0; columnIndex < sourceTextureWidth; columnIndex++)
                {
                    // GetPixels returns rows bottom to top, each row left to right, so row * width
                    // + column indexes the same pixel in both arrays.
                    int pixelIndex = rowIndex * sourceTextureWidth + columnIndex;
                    Vector2 currentPixelPosition = new Vector2(columnIndex, rowIndex);
                    float distanceToPixelCenter = Vector2.Distance(currentPixelPosition, imageCenterPosition);
                    // The test is strictly less than, so pixels exactly on the radius become
                    // clear: for 100x100, the centre is (50,50) and the radius is 50, so pixel
                    // (0,50) is cleared and (1,50) is kept.
                    if (distanceToPixelCenter < minDimension)
                    {
                        destinationPixels[pixelIndex] = sourcePixels[pixelIndex];
                    }
                    else
                    {
                        destinationPixels[pixelIndex] = Color.clear;
                    }
                }
            }

            Texture2D roundedTexture = new Texture2D(sourceTextureWidth, sourceTextureHeight);
            roundedTexture.SetPixels(destinationPixels);
            // Apply uploads the pixels set above; without it the texture would not show them.
            roundedTexture.Apply();
            return roundedTexture;
        }

        public static Texture2D TextureFromSprite(Sprite sprite)
        {
            // Only the widths are compared; a sprite as wide as its texture returns that same
            // texture instead of a copy.
            if (sprite.rect.width != sprite.texture.width)
            {
                Texture2D newText = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
                // Pixels are read from the sprite's textureRect, and the new texture is sized from
                // its rect.
                var newColors = sprite.texture.GetPixels((int)sprite.textureRect.x, (int)sprite.textureRect.y, (int)sprite.textureRect.width, (int)sprite.textureRect.height);
                newText.SetPixels(newColors);
                newText.Apply();
                return newText;
            }
            return sprite.texture;
        }
    }
}
