/*
 * Decides which device account a Google Play sign-in continues with. Execute passes straight
 * through when a device id is already selected. Otherwise it puts the current user at the front of
 * AndroidThirdPartyAccount.possibleUsers. When more than one account then remains, it shows the
 * account selection popup and fails the command so the chain stops. With only the current user
 * left, it selects that user's device id and releases. The command is retained for the whole of
 * Execute, so every path has to end in Release through CommandSuccessful or CommandFailed.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class PresentGooglePlayUsersCommand : AttributedCommand
    {
        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public AndroidThirdPartyAccount AndroidThirdPartyAccount { get; set; }

        [Inject]
        public UserModel UserModel { get; set; }
        
        [Inject]
        public IPeakLogger PeakLogger { get ; set; }
		public override void Execute()
        {
            Retain();
		    
            if (AndroidThirdPartyAccount.HasSelectedDeviceId())
            {
                CommandSuccessful();
                return;
            }

            List<UserAccount> possibleUsers = AndroidThirdPartyAccount.possibleUsers;
            User currentUser = UserModel.user;
            // The merged list is written back because IsThereAnotherUserToSelect reads the
            // property, not the local. After this the list is never null and its first entry is
            // always the current user.
            possibleUsers = AddCurrentUserToList(possibleUsers, currentUser);
            AndroidThirdPartyAccount.possibleUsers = possibleUsers;

            if (IsThereAnotherUserToSelect())
            {
                ShowAccountSelectionPopup(possibleUsers);
                // The chain is failed even when no popup could be fetched. The message says flow
                // resumes once a selection is made.
                CommandFailed("Command chain ended because popup is displayed. Will be resumed after user selection.");
            }
            else 
            {
                // Only the current user is in the list, so the device id DeviceIdManager gave it
                // is the one selected.
                AndroidThirdPartyAccount.SelectedDeviceId = possibleUsers[0].device_id;
                CommandSuccessful();
            }
        }
        
        /// <summary>
        /// Returns a new list without any entry that shares the current user's uid, with the
        /// current user and this device's id inserted at index 0. Example: [A uid 5, B uid 7] with
        /// current uid 7 becomes [current 7, A 5], and a null input becomes [current].
        /// </summary>
        List<UserAccount> AddCurrentUserToList(List<UserAccount> possibleUsers, User currentUser)
		{
		    if (possibleUsers == null)
		    {
		        possibleUsers = new List<UserAccount>();
		    }

		    possibleUsers = possibleUsers.Where(x => x.user.uid != currentUser.uid).ToList();

		    var currentUserAccount = new UserAccount()
		    {
		        user = currentUser,
		        device_id = DeviceIdManager.GetDeviceId
		    };
		    possibleUsers.Insert(0, currentUserAccount);

		    return possibleUsers;
		}
        
        private bool IsThereAnotherUserToSelect()
        {
            return this.AndroidThirdPartyAccount.possibleUsers != null && this.AndroidThirdPartyAccount.possibleUsers.Count > 1;
        }
        
        private void ShowAccountSelectionPopup(List<UserAccount> userAccounts)
        {
            var popup = PopupManager.GetAccountSelectionPopup();
            // When no popup is available nothing is shown, but Execute still fails the command.
            if (popup == null)
            {
                return;
            }
           
            popup.SetData(userAccounts, AndroidThirdPartyAccount.GetPopupType());
            popup.Present();
        }
        
        private void CommandSuccessful()
        {
            StopTimer();
            base.Release();
        }
		
        /// <summary>
        /// On timeout the chain is failed and the account object is told the guest authentication
        /// flow is complete.
        /// </summary>
        public override void CommandTimeouted()
        {
            CommandFailed("Command GetDeviceIdsByGoogleIdCommand has timeouted.");
            AndroidThirdPartyAccount.GuestAuthenticationCompleted();
        }
        
        private void CommandFailed(string errorMessage)
        {
            PeakLogger.I(string.Format("Google Play Authentication: {0}", errorMessage), null);
            Fail();
            StopTimer();
            Release();
        }
    }
}
