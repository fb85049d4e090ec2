using System;
using System.Collections;
using UnityEngine;

namespace net.fendenor.gaminglib.util
{
    /// <summary>
    /// Captures the screen at the end of the current frame, scaled down so that its longer side
    /// is at most maxSize pixels, and hands the texture to the callback.
    /// </summary>
    public class ScreenshotUtil
    {
        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }

        public void TakeScreenshot(Action<Texture2D> callback, int maxSize)
        {
            coroutineRunner.startCoroutine(Capture(callback, maxSize));
        }

        private IEnumerator Capture(Action<Texture2D> callback, int maxSize)
        {
            // The screen can only be read once the frame has been drawn.
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;
            Texture2D screen = new Texture2D(width, height, TextureFormat.RGB24, false);
            screen.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            screen.Apply();

            float scale = Mathf.Min(1f, (float) maxSize / Mathf.Max(width, height));
            if (scale < 1f)
            {
                screen = Scale(screen, Mathf.Max(1, (int) (width * scale)), Mathf.Max(1, (int) (height * scale)));
            }

            if (callback != null)
            {
                callback(screen);
            }
        }

        /// <summary>
        /// Nearest-pixel scaling into a new texture.
        /// </summary>
        private static Texture2D Scale(Texture2D source, int width, int height)
        {
            Color[] sourcePixels = source.GetPixels(0, 0, source.width, source.height);
            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                int sourceY = y * source.height / height;
                for (int x = 0; x < width; x++)
                {
                    pixels[y * width + x] = sourcePixels[sourceY * source.width + x * source.width / width];
                }
            }
            Texture2D scaled = new Texture2D(width, height, TextureFormat.RGB24, false);
            scaled.SetPixels(pixels);
            scaled.Apply();
            UnityEngine.Object.Destroy(source);
            return scaled;
        }
    }
}
