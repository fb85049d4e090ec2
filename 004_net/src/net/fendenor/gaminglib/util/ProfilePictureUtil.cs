/*
 * Queues profile picture requests and serves them one download at a time: callers append requests,
 * and a coroutine started after injection calls ConsumeProfilePictureRequests once per frame.
 * Consuming takes the head of the list, marks it active, pulls out every queued request with the
 * same id and URL, and asks the image repository to fetch the URL from GetPictureUrl. On success
 * the bytes must look like JPEG or PNG; they are decoded and assigned to every matching RawImage,
 * and the active marker is cleared. An error or another format only clears the marker. Guest users
 * get a local avatar without queuing, and invitable friend pictures go straight to the repository.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.image;
using net.fendenor.gaminglib.logger;

namespace net.fendenor.gaminglib.util
{
    public class ProfilePictureUtil
    {
        /// <summary>
        /// These delegate signatures match public methods here: RequestProfilePictureDelegate fits
        /// the id overload, RequestUrlDelegate fits RequestInvitableFriendPicture, and
        /// ResetDelegate fits ResetProfilePicture.
        /// </summary>
        public delegate void RequestDelegate(long uid, RawImage image);

        public delegate void RequestUrlDelegate(string url, RawImage image, PostProcess postProcess);

        public delegate void RequestProfilePictureDelegate(long uid, RawImage image, Vector2 size = default(Vector2), PostProcess postProcess = null);

        public delegate void ResetDelegate(RawImage image);

        private enum ImageType
        {
            /// <summary>
            /// NONE stands for data too short to check or a header that matches none of the known
            /// formats.
            /// </summary>
            NONE,
            JPEG,
            GIF,
            PNG
        }

        [Inject]
        public IImageRepository imageRepository { get; set; }

        [Inject]
        public IFacebookService facebookService { get; set; }

        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public IUserInfo userInfo { get; set; }

        /// <summary>
        /// This is the request whose download is in flight, or null when none is. It is set in
        /// ConsumeProfilePictureRequests and cleared on success, on error and on an unsupported
        /// format.
        /// </summary>
        private ProfilePictureRequest activeProfilePictureRequest;
        /// <summary>
        /// The list is used as a first-in, first-out queue: requests are appended and only the head
        /// is consumed.
        /// </summary>
        public readonly List<ProfilePictureRequest> profilePictureRequests = new List<ProfilePictureRequest>();

        /// <summary>
        /// Only the first two bytes of each header are compared.
        /// </summary>
        private readonly byte[] GIF_HEADER = { 0x47, 0x49 };
        private readonly byte[] JPG_HEADER = { 0xFF, 0xD8 };
        private readonly byte[] PNG_HEADER = { 0x89, 0x50 };

        /// <summary>
        /// This is a public field set from outside; while it is null, guest lookups log a warning
        /// and return null.
        /// </summary>
        public Texture2D[] guestAvatarArray;

        private Texture2D defaultProfilePicture;

        [PostConstruct]
        public void PostConstruct()
        {
            // This relies on coroutineRunner already being injected when the method runs.
            coroutineRunner.startCoroutine(CheckForNewProfilePictureRequest());
        }

        private IEnumerator CheckForNewProfilePictureRequest()
        {
            // The loop never ends and consumes at most once per frame, so at most one fetch starts
            // per frame.
            while (true)
            {
                ConsumeProfilePictureRequests();
                yield return null;
            }
        }

        public Texture2D DefaultProfilePicture
        {
            get
            {
                if (defaultProfilePicture == null)
                {
                    // The texture is loaded once and cached for later resets.
                    defaultProfilePicture = Resources.Load("Sprites/Common/avatar_blank", typeof (Texture2D)) as Texture2D;
                }
                return defaultProfilePicture;
            }
        }

        public Texture2D GetGuestUserProfilePicture(long userId)
        {
            if (guestAvatarArray == null)
            {
                Debug.LogWarning("Guest avatars not set.");
                return null;
            }

            Texture2D avatarPicture = null;
            long guestAvatarIndex = GetGuestUserPictureIndex(userId);
            // GetGuestUserPictureIndex can return 0 to 9, so an index not below the array length
            // yields null.
            if (guestAvatarIndex < guestAvatarArray.Length)
            {
                avatarPicture = guestAvatarArray[guestAvatarIndex];
            }

            return avatarPicture;
        }

        public long GetGuestUserPictureIndex(long userId)
        {
            // The local user's slot is the base, and another user landing on that slot is moved up
            // by 5. Example: with local id 12 the local slot is 2; id 7 also gives 2 and becomes
            // 7, while id 13 gives 3.
            long localUserIndex = GuestAvatarPictureIndex(userInfo.GetMyUserId());

            if (userInfo.GetMyUserId() == userId)
            {
                return localUserIndex;
            }

            long userIndex = GuestAvatarPictureIndex(userId);
            if (userIndex == localUserIndex)
            {
                userIndex += 5;
            }

            return userIndex;
        }

        private long GuestAvatarPictureIndex(long userid)
        {
            // Math.Abs throws OverflowException for long.MinValue.
            return Math.Abs(userid)%5;
        }

        public void ResetProfilePicture(RawImage image)
        {
            // Only the first queued request for this image is removed, and the break stops the
            // enumeration right after the list changes. A request already taken by
            // ConsumeProfilePictureRequests is no longer in the list, so its download still
            // assigns its texture when it lands.
            foreach (var request in profilePictureRequests)
            {
                if (request.image == image)
                {
                    profilePictureRequests.Remove(request);
                    break;
                }
            }

            if (image != null)
            {
                image.texture = DefaultProfilePicture;
            }
        }

        public void RequestProfilePicture(long uid, RawImage image, Vector2 size = default(Vector2), PostProcess postProcess = null)
        {
            // Guests are answered at once and never queued; the texture becomes null when no
            // avatar is found.
            if (userInfo.IsGuest(uid))
            {
                image.texture = GetGuestUserProfilePicture(uid);
                return;
            }
            profilePictureRequests.Add(new ProfilePictureRequest(uid, image, size, postProcess));
        }

        public void RequestProfilePicture(string url, RawImage image, Vector2 size = default(Vector2), PostProcess postProcess = null)
        {
            // The -1 id makes Equals and GetHashCode identify this request by its URL.
            profilePictureRequests.Add(new ProfilePictureRequest(-1, image, size, postProcess, url));
        }


        public void RequestInvitableFriendPicture(string url, RawImage image, PostProcess postProcess = null)
        {
            // This skips the queue and the active marker; the texture is re-encoded to PNG before
            // SetInvitableFriendPicture checks and decodes it.
            ImageRequest request = new ImageRequest.Builder(url)
                .OnSuccess(texture => SetInvitableFriendPicture(texture.EncodeToPNG(), image))
                .PostProcess(postProcess)
                .Build();
            imageRepository.RequestImage(request);
        }

        public void ConsumeProfilePictureRequests()
        {
            ProfilePictureRequest profilePictureRequest = profilePictureRequests.FirstOrDefault();
            if (profilePictureRequest == null)
                return;

            // The head equals the in-flight request, so its download is pending and later entries
            // are served when it lands or fails.
            if (profilePictureRequest.Equals(activeProfilePictureRequest))
                return;

            // Marking the head active makes later calls return early until the fetch succeeds or
            // fails.
            activeProfilePictureRequest = profilePictureRequest;

            List<ProfilePictureRequest> otherSameRequests = null;
            // The loop walks backwards so that RemoveAt does not shift entries not yet visited.
            // Matching uses exact id and URL, not Equals. Example: with queue [A(5), B(7), C(5)],
            // C is collected, A and C are removed, and [B] is left.
            for (int i = profilePictureRequests.Count - 1; i >= 0; i--)
            {
                ProfilePictureRequest request = profilePictureRequests[i];
                if (request.userId == profilePictureRequest.userId && request.url == profilePictureRequest.url)
                {
                    // The head is passed on separately, so only later duplicates are collected.
                    if (i != 0)
                    {
                        if (otherSameRequests == null)
                            otherSameRequests = new List<ProfilePictureRequest>();
                        otherSameRequests.Add(request);
                    }
                    profilePictureRequests.RemoveAt(i);
                }
            }

            FetchProfilePicture(GetPictureUrl(profilePictureRequest), profilePictureRequest, otherSameRequests);
        }

        private void FetchProfilePicture(string profilePictureUrl, ProfilePictureRequest request, List<ProfilePictureRequest> otherSameRequests)
        {
            ImageRequest imageRequest = new ImageRequest.Builder(profilePictureUrl)
                .OnSuccess(texture => SetProfilePictureOfUser(texture.EncodeToPNG(), request, otherSameRequests))
                .OnError(error => activeProfilePictureRequest = null)
                .PostProcess(request.postProcess)
                .Build();
            imageRepository.RequestImage(imageRequest);
        }

        private void SetProfilePictureOfUser(byte[] bytes, ProfilePictureRequest request, List<ProfilePictureRequest> otherSameRequests)
        {
            ImageType type = GetType(bytes);
            if (type == ImageType.JPEG || type == ImageType.PNG)
            {
                // The 2x2 size is only a starting point; LoadImage replaces it with the decoded
                // size.
                var texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                texture.LoadImage(bytes);

                SetTextureForAllSameRequests(texture, request, otherSameRequests);
            }
            else
            {
                logger.W("Wrong image format: " + type.ToString());
                // Clearing the marker lets the queue move on, and the grouped requests stay
                // unserved.
                activeProfilePictureRequest = null;
            }
        }

        private void SetInvitableFriendPicture(byte[] bytes, RawImage image)
        {
            ImageType type = GetType(bytes);
            if (type == ImageType.JPEG || type == ImageType.PNG)
            {
                var texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                texture.LoadImage(bytes);

                image.texture = texture;
            }
            else
            {
                logger.W("Wrong image format: " + type.ToString());
            }
        }

        /// <summary>
        /// Returns how many requests received the texture. Example: the head, two collected
        /// duplicates and one matching request queued during the download give 4.
        /// </summary>
        public int SetTextureForAllSameRequests(Texture2D texture, ProfilePictureRequest request, List<ProfilePictureRequest> otherSameRequests)
        {
            int totalUpdatedImageCount = 0;
            request.PopulateRawImage(texture);
            totalUpdatedImageCount++;
            if (otherSameRequests != null)
            {
                foreach (var req in otherSameRequests)
                {
                    req.PopulateRawImage(texture);
                    totalUpdatedImageCount++;
                }
            }
                

            // Requests for the same id and URL that were added while the download ran are served
            // too and removed from the queue.
            for (int i = profilePictureRequests.Count - 1; i >= 0; i--)
            {
                var req = profilePictureRequests[i];
                if (req.userId == request.userId && req.url == request.url)
                {
                    totalUpdatedImageCount++;
                    req.PopulateRawImage(texture);
                    profilePictureRequests.RemoveAt(i);
                }
            }

            // Clearing the marker lets the coroutine start the next head on the following frame.
            activeProfilePictureRequest = null;
            logger.D(String.Format("{0} raw image populated.", totalUpdatedImageCount));
            return totalUpdatedImageCount;
        }

        private ImageType GetType(byte[] bytes)
        {
            // At least three bytes are needed, so shorter arrays give NONE; JPEG is checked first,
            // then PNG, then GIF.
            if (bytes.Length > 2)
            {
                if ((bytes[0] == JPG_HEADER[0]) && (bytes[1] == JPG_HEADER[1]))
                {
                    return ImageType.JPEG;
                }
                if ((bytes[0] == PNG_HEADER[0]) && (bytes[1] == PNG_HEADER[1]))
                {
                    return ImageType.PNG;
                }
                if ((bytes[0] == GIF_HEADER[0]) && (bytes[1] == GIF_HEADER[1]))
                {
                    return ImageType.GIF;
                }
            }
            return ImageType.NONE;
        }

        private string GetPictureUrl(ProfilePictureRequest request)
        {
            if (request.url == null)
            {
                // With no size given, the request asks for 256x256; otherwise it passes the
                // requested size, so (128,64) asks for 128 by 64.
                return request.size == default(Vector2) ? 
                    facebookService.GetUserPictureUrl(request.userId.ToString(), 256f, 256f) :
                    facebookService.GetUserPictureUrl(request.userId.ToString(), request.size.x, request.size.y);
            }
            // An explicit URL is used as it is, and the size is ignored.
            return request.url;
        }
    }
}
