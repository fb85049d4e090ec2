/*
 * Declares an image store that takes an ImageRequest, either started directly or as an enumerator
 * a coroutine can step through. RemoveImage drops an image by URI.
 */
using System.Collections;
using UnityEngine;

namespace net.fendenor.gaminglib.image {
  /// <summary>
  /// PostProcess maps one Texture2D to another.
  /// </summary>
  public delegate Texture2D PostProcess(Texture2D texture);
  public delegate void SuccessCallback(Texture2D texture);
  public delegate void ErrorCallback(string error);

  public interface IImageRepository {
    void RequestImage(ImageRequest imageRequest);
    IEnumerator ImageEnumerator(ImageRequest imageRequest);
    void RemoveImage(string uri);
  }
}
