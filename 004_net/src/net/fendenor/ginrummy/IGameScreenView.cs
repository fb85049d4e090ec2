/*
 * Declares the game-table view: Init receives a GameScreenMediator, and the other members take
 * turn state in, animate PlayResponse values, or expose scene components. Incoming state covers
 * deadwood, stack count, and the knock, pass and gin buttons. The hand, deck, pile, HUD, timer,
 * meld container and panels are read back through getters. The knock handlers and RivalPassed take
 * a System.Action callback in addition to their other arguments.
 */
using System.Collections.Generic;
using UnityEngine;

using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.wheeloffortune;

namespace net.fendenor.ginrummy
{
    public interface IGameScreenView
    {
        void Reset();
        void ResetCardListeners();
        void Init(GameScreenMediator mediator);
        void SetDeadwoodValue(int deadwoodValue);
        Card GetHighestDeadwood(Card unthrowableCard);
        /// <summary>
        /// Both StartShuffle and OnShuffleEnd default animate to true, so a bare call requests the
        /// animated path.
        /// </summary>
        void StartShuffle(bool animate = true);
        void UpdateStackCount(int count);
        void EnableDeckAndPile(int rawIndex);
        void OpponentPlay(PlayResponse opponentPlayResponse);
        void OnOpponentKnock(PlayResponse opponentKnockResponse, System.Action callback);
        void OnPlayerKnock(PlayResponse opponentKnockResponse, System.Action callback);
        void OnShuffleEnd(bool animate = true);
        void DisableDeckAndPile();
        /// <summary>
        /// tutorial defaults to false.
        /// </summary>
        void RivalPassed(System.Action animationCompleted, bool tutorial = false);
        void ShowKnockButton(int knockValue);
        void HideKnockButton();
        void ShowPassButton();
        void HidePassButton();
        void ShowGinButton();
        void HideGinButton();
        void EnableSortButtons();
        void DisableSortButtons();
        void CloseOpponentView();
        bool IsInSet(Card card);
        void SetInboxCount(int count);
        void HideChallengeTabs();
        /// <summary>
        /// Takes separate lists for players and friends, plus a flag for friend search.
        /// </summary>
        void OpenChallengeTabs(List<ChallengeUser> players, List<ChallengeUser> friends, bool isSearchFriendEnabled);
        void RecoverFromKnock();
        void ShowWinStreakMeterOrScoreButton();
        void OpenChest(ChestOpenResponse response);
        Card[] GetPlayerCards();

        Deck Deck { get; }

        Pile Pile { get; }

        Hand Hand { get; }
        GameObject Shuffle { get; }

        GameScreenHUD HUD { get; }

        TurnTimerScript Timer { get; }

        TableInfoView TableInfo { get; }

        MeldCardContainer CardContainer { get; }

        /// <summary>
        /// Unity AnimationCurves evaluate a value over time; the two curves here are kept for
        /// camera position and rotation.
        /// </summary>
        AnimationCurve CameraPositionCurve { get; }

        AnimationCurve CameraRotationCurve { get; }

        WheelOfFortunePanel WheelPanel { get; }

        WheelOfFortunePanelButton WheelPanelButton { get; }

        WheelOfFortunePopupNotification WheelPopupNotification { get; }

        /// <summary>
        /// Fully qualified because Wellezo.GinRummyPlus has no using directive in this file.
        /// </summary>
        Wellezo.GinRummyPlus.WinStreakRecoverPanel WinStreakRecoverPanel { get; }

        HowToPlayManager HowToPlayManager { get; }

        DeadwoodPanel DeadwoodPanel { get; }
    }
}
