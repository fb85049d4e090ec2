/*
 * Base class for platform-specific third-party accounts. Subclasses supply the eligibility check,
 * the platform tag and the popup type. This class holds the state for one attempt: account id,
 * selected device id, candidate device ids and candidate users. It also forwards
 * guest-authentication completion as a signal.
 */
using System.Collections.Generic;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
    public abstract class AndroidThirdPartyAccount
    {
        [Inject] public UserModel UserModel { get; set; }
        [Inject] public GuestAuthenticationCompletedSignal GuestAuthenticationCompletedSignal { get; set; }
        public string SelectedDeviceId
        {
            get;
            set;
        }
        public string AccountId
        {
            get;
            set;
        }

        public DeviceIdGoogleIdPairContainer deviceIds;
        public List<UserAccount> possibleUsers;

        /// <summary>
        /// Clears all four per-attempt fields, so the next selection starts from nothing.
        /// </summary>
        public void Reset()
        {
            AccountId = null;
            deviceIds = null;
            possibleUsers = null;
            SelectedDeviceId = null;
        }

        public abstract bool IsEligible();

        public abstract string GetPlatformType();

        public abstract AccountSelectionPopup.PlatformType GetPopupType();

        public void GuestAuthenticationCompleted()
        {
            GuestAuthenticationCompletedSignal.Dispatch();
        }

        public bool HasSelectedDeviceId()
        {
            return !string.IsNullOrEmpty(SelectedDeviceId);
        }

        public bool HasNoDeviceIds()
        {
            // deviceIds must be filled before this is called: after Reset it is null, and reading
            // data throws.
            return deviceIds.data.Count == 0;
        }

        /// <summary>
        /// Empty by default; subclasses override it to react to a failed login.
        /// </summary>
        public virtual void HandleLoginError()
        {
        }
    }
}
