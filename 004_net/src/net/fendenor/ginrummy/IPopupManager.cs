/*
 * Declares the popup coordinator. Popups are shown and dismissed through it, and it reports counts
 * of active and queued popups. It answers the back button and can close every popup. Get methods
 * hand out instances of each popup type, and some take the data that popup needs, such as a
 * ProfileView, WinPopupData or UserChest. The Fill methods populate an InfoPopup the caller
 * already holds instead of returning a new one.
 */
namespace net.fendenor.ginrummy
{
    public interface IPopupManager
    {
        void ShowPopup(IPopup popup);
        /// <summary>
        /// Dismissal has two separate entry points, DismissPopup and PopupDismissed; check the
        /// implementation before calling one in place of the other.
        /// </summary>
        void DismissPopup(IPopup popup);
        void PopupDismissed(IPopup popup);
        /// <summary>
        /// The bool result tells the caller whether the press was handled.
        /// </summary>
        bool HandleBackButtonPress();
        void CloseAllPopups();
        GameStartPopup GetActiveGameStartPopup();
        /// <summary>
        /// T has no constraint, so any type argument compiles, including one that is not an IPopup.
        /// </summary>
        T GetActivePopup<T>();
        InfoPopup GetInfoPopup();
        GameStartPopup GetGameStartPopup();
        UserProfilePopup GetUserProfilePopup();
        ConfirmPopup GetConfirmPopup();
        StatefulConfirmPopup GetStatefulConfirmPopup();
        /// <summary>
        /// Takes a state key string, unlike the parameterless GetStatefulConfirmPopup.
        /// </summary>
        StatefulInfoPopup GetStatefulInfoPopup(string stateKey);
        DailyBonusPopup GetDailyBonusPopup();
        ChallengePopup GetChallengePopup();
        GameEndPopup GetGameEndPopup();
        WinStreakPopup GetWinStreakPopup(ProfileView profileView);
        LevelUpPopup GetLevelUpPopup();
        WelcomePopup GetWelcomePopup();
        WinPopup GetWinPopup(WinPopup.WinPopupData popupData);
        TutorialWarningPopup GetTutorialWarningPopup(TutorialWarningPopup.State state);
        AccountSelectionPopup GetAccountSelectionPopup();
        PlatformLoginConfirmPopup GetPlatformLoginConfirmPopup();
        BuyLifeToContinueTournamentPopup GetBuyLifeToContinueTournamentPopup();
        BuyLifeTournamentPopup GetBuyLifeTournamentPopup();
        ConfirmTournamentPopup GetConfirmTournamentPopup();
        InviteFriendsTournamentPopup GetInviteFriendsTournamentPopup();
        /// <summary>
        /// Takes whether the opponent left and a float timeout.
        /// </summary>
        WinTournamentPopup GetWinTournamentPopup(bool isOpponentLeft, float timeout);
        UserAgreementPopup GetUserAgreementPopup();
        PrivateTableChallengePopup GetPrivateTableChallengePopup();
        ChestPopup GetChestPopup(UserChest chestData);
        AdInsistPopup GetAdInsistPopup();
        RALobbyButtonPopup GetRALobbyButtonPopup();
        RewardedAdPopup GetRewardedAdPopup();
        RewardedAdTournamentPopup GetRewardedAdTournamentPopup();
        RewardedAdClosedPopup GetRewardedAdClosedPopup();
        ChestsFullWarningPopup GetChestsFullWarningPopup();
        /// <summary>
        /// These two are fully qualified because Wellezo.GinRummyPlus and its Gifts namespace have
        /// no using directive here.
        /// </summary>
        Wellezo.GinRummyPlus.Gifts.GiftRemovePopup GetGiftRemovePopup();
        Wellezo.GinRummyPlus.WinStreakRecoverPopup GetWinStreakRecoverPopup();

        /// <summary>
        /// Active popups and queued popups are counted separately.
        /// </summary>
        int ActivePopupCount { get; }
        int PopupQueueCount { get; }

        void FillMaintenanceInfoPopup(InfoPopup popup);
        void FillBillingNotAvailablePopup(InfoPopup infoPopup);
    }
}
