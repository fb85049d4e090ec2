/*
 * Holds one picture request: the user id or URL that picks the image, the RawImage to fill, the
 * requested size and a post-process step, all fixed at construction. Equality treats requests with
 * the same URL, or the same positive user id, as equal; the queue uses this to tell whether its
 * head is already being downloaded.
 */
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.gaminglib.image;

namespace net.fendenor.gaminglib.util
{
    public class ProfilePictureRequest
    {
        public readonly long userId;
        public readonly RawImage image;
        public readonly Vector2 size;
        public readonly PostProcess postProcess;
        public readonly string url;

        /// <summary>
        /// URL requests pass -1 as the id, and a default size of (0,0) means no size was given.
        /// </summary>
        public ProfilePictureRequest(long userId, RawImage image = null, Vector2 size = default(Vector2), PostProcess postProcess = null, string url=null)
        {
            this.userId = userId;
            this.image = image;
            this.size = size;
            this.postProcess = postProcess;
            this.url = url;
        }

        public void PopulateRawImage(Texture2D texture)
        {
            // With a null image the texture is simply not assigned.
            if (image != null)
            {
                image.texture = texture;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            ProfilePictureRequest request = obj as ProfilePictureRequest;
            // A URL match is checked first; ids match only when positive, so the -1 used by URL
            // requests never matches by id.
            if (url != null && url.Equals(request.url))
                return true;
            if (userId > 0 && userId == request.userId)
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            // The hash comes from the id when it is positive, otherwise from the URL, otherwise 0,
            // matching the order Equals uses.
            if (userId > 0)
                return userId.GetHashCode();
            else if (url != null)
                return url.GetHashCode();
            else
                return 0;
        }
    }
}
