using System;
using System.Collections.Generic;
using System.Linq;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util.statemachine;
using UnityEngine;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// The end of a round and of a game as the player sees them, from a deal that the test stacks
    /// on the server stand-in: the player creates the table, so sits at seat 0; the opponent, dealt
    /// first in the first round, is offered the upcard first. Then the table's other ways in: the
    /// private table and the tutorial's offline table.
    /// </summary>
    public class RoundTests : GameTest
    {
        public RoundTests()
        {
            session.Server.World.BotJoinSeconds = 0.2;
            session.Server.World.GameStartSeconds = 0.2;
            session.Server.World.BotThinkSeconds = 0.2;
            session.Server.World.NextRoundSeconds = 30;
        }

        private GameScreenView Table
        {
            get { return GameScene.Find<GameScreenView>(); }
        }

        private MeldScreenView Meld
        {
            get { return GameScene.Find<MeldScreenView>(); }
        }

        private GameModel Game
        {
            get { return session.Get<GameModel>(); }
        }

        private FsmState State
        {
            get { return Game.GameState; }
        }

        /// <summary>A card as the client and server number it.</summary>
        private static int C(int suit, int rank)
        {
            return suit * 13 + rank;
        }

        /// <summary>Deals every round from this deck: the player's ten cards, the opponent's ten,
        /// the upcard, then the stock from its top, the cards not named after.</summary>
        private void Stack(int[] player, int[] opponent, int upcard, params int[] stock)
        {
            List<int> deck = player.Concat(opponent).Concat(new[] { upcard }).Concat(stock).ToList();
            deck.AddRange(Enumerable.Range(1, 52).Except(deck));
            session.Server.World.NextDeck = () => new List<int>(deck);
        }

        /// <summary>Opens a public table from the lobby, where a game goes to the given points, and
        /// once the hand is dealt passes the upcard that the opponent passed.</summary>
        private void SitAndPass(int pointsToWin)
        {
            LobbyScreenView lobby = GameScene.EnterLobby(session);
            GameScene.CreateTable(lobby);
            Assert.True(session.RunUntil(() => State == FsmState.MY_TURN_PASS && !Table.deck.IsDealing, 20));
            session.Server.World.Tables.Single().PointsToWin = pointsToWin;
            Table.PassButtonPressed();
        }

        /// <summary>Draws from the deck and knocks with the button the draw shows.</summary>
        private void DrawAndKnock()
        {
            Assert.True(session.RunUntil(() => State == FsmState.MY_TURN_PICK, 20));
            GameScene.DrawFromDeck(session);
            Assert.True(session.RunUntil(() => Table.hud.knockButton.gameObject.activeSelf, 5));
            Table.Knock();
        }

        /// <summary>Waits until the meld scene has laid out the round's cards and scores.</summary>
        private void WaitForTheMeldScene()
        {
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.PUBLIC_MELD && State == FsmState.MELD_ANIM_END, 30));
        }

        private static int[] CardsIn(Component area)
        {
            return area.GetComponentsInChildren<Card>().Select(c => c.RawIndex).OrderBy(c => c).ToArray();
        }

        private string[] ScoreLines()
        {
            return Table.hud.scorePopup.scrollContent.GetComponentsInChildren<ScoreLine>(true)
                .Select(line => line.playerScoreText.text + "-" + line.opponentPlayerScoreText.text).ToArray();
        }

        [Fact]
        public void AKnockEndsTheRoundWithTheScoresOfTheMeldedHands()
        {
            session.Server.World.NextRoundSeconds = 18;
            // The player melds A-2-3 of spades, three fours and 7-8-9 of clubs, and knocks with the
            // two of hearts drawn, throwing the king of diamonds; the opponent, who holds no meld
            // and nothing to lay off, draws the jack of clubs and keeps 88 points of deadwood.
            Stack(new[] { C(0, 1), C(0, 2), C(0, 3), C(1, 4), C(2, 4), C(3, 4), C(2, 7), C(2, 8), C(2, 9), C(1, 13) },
                new[] { C(0, 8), C(1, 10), C(3, 12), C(0, 11), C(1, 6), C(3, 8), C(0, 13), C(1, 12), C(3, 6), C(3, 10) },
                C(2, 13), C(2, 11), C(3, 2));
            SitAndPass(500);
            RoundFinishResponse finish = null;
            session.Get<RoundFinishSignal>().AddListener(response => finish = response);

            DrawAndKnock();

            WaitForTheMeldScene();
            Assert.True(finish.IsRoundResultTypeKnock);
            Assert.Equal(Game.Player.uid, finish.roundResult.meltUser);
            Assert.Equal(new[] { C(3, 2) }, finish.roundResult.hands[0].leftCards);
            Assert.Equal(88, finish.roundResult.hands[1].sum);
            Assert.Equal(new[] { C(3, 2) }, CardsIn(Meld.meldPanel.playerDeadwood));
            Assert.Equal(9, CardsIn(Meld.meldPanel.playerMeld).Length);
            Assert.Equal(finish.roundResult.hands[1].leftCards.OrderBy(c => c), CardsIn(Meld.meldPanel.opponentDeadwood));
            Assert.Equal("86", Meld.rightPanel.playerScore.text);
            Assert.Equal("0", Meld.rightPanel.opponentScore.text);
            Assert.Equal(new[] { "86-0" }, ScoreLines());

            // The next round deals at the table again, the scores kept.
            Assert.True(session.RunUntil(() => State == FsmState.MY_TURN_PASS, 30));
            Assert.Equal(SceneMeta.Type.PUBLIC_GAME, GinCamera.GetTopScene());
            Assert.Equal(2, Game.roundId);
            Assert.Equal(10, Table.hand.CardCount);
            Assert.Equal(86u, Game.Player.score);
        }

        [Fact]
        public void AnUndercutCreditsTheOpponentWithTheBonusAndShowsItsLayoffs()
        {
            // The player knocks with the nine of hearts; the opponent lays the four of spades and
            // the six of clubs off onto the player's melds and keeps the ace and two of hearts, 3
            // points against 9: the undercut gives it 25 + 9 - 3.
            Stack(new[] { C(0, 1), C(0, 2), C(0, 3), C(1, 4), C(2, 4), C(3, 4), C(2, 7), C(2, 8), C(2, 9), C(1, 13) },
                new[] { C(0, 5), C(1, 5), C(3, 5), C(1, 9), C(1, 10), C(1, 11), C(0, 4), C(2, 6), C(3, 1), C(3, 2) },
                C(2, 13), C(3, 13), C(3, 9));
            SitAndPass(500);
            RoundFinishResponse finish = null;
            session.Get<RoundFinishSignal>().AddListener(response => finish = response);

            DrawAndKnock();

            WaitForTheMeldScene();
            Assert.True(finish.IsRoundResultTypeUndercut);
            Assert.Equal(new[] { C(0, 4), C(2, 6) }, CardsIn(Meld.meldPanel.layoff));
            Assert.Equal(new[] { C(3, 1), C(3, 2) }, CardsIn(Meld.meldPanel.opponentDeadwood));
            Assert.Equal(new[] { C(3, 9) }, CardsIn(Meld.meldPanel.playerDeadwood));
            Assert.Equal("0", Meld.rightPanel.playerScore.text);
            Assert.Equal("31", Meld.rightPanel.opponentScore.text);
            Assert.Equal(new[] { "0-31" }, ScoreLines());
        }

        [Fact]
        public void AGinThatWinsTheGameEndsItAndTheLeaveButtonSettlesAndGoesToTheLobby()
        {
            // The opponent draws the three of hearts for gin (three fives, 9-10-J of diamonds,
            // A-4 of hearts) while the player holds 69 points and the queen of diamonds, which a
            // knock would have let the player lay off; 25 + 69 ends a game of 10 points.
            Stack(new[] { C(1, 12), C(0, 1), C(1, 2), C(2, 3), C(3, 8), C(0, 11), C(0, 13), C(2, 8), C(2, 10), C(1, 7) },
                new[] { C(0, 5), C(1, 5), C(3, 5), C(1, 9), C(1, 10), C(1, 11), C(3, 1), C(3, 2), C(3, 4), C(2, 6) },
                C(2, 13), C(3, 3));
            // The next game is not due before the player leaves.
            session.Server.World.NextGameSeconds = 60;
            SitAndPass(0);
            GinRummy.GameServer.Account me = session.ServerAccount();
            GinRummy.GameServer.Account opponent = session.Server.World.Accounts[Game.Opponent.uid];
            long[] chips = { me.Chips, opponent.Chips };
            long bet = Game.TableInfo.bet;
            GameEndPopup popup = null;

            Assert.True(session.RunUntil(() => (popup = GameScene.Find<GameEndPopup>()) != null, 40));
            Assert.Equal("YOU LOST", popup.headerText.text);
            Assert.Equal("94", Meld.rightPanel.opponentScore.text);
            Assert.Equal("0", Meld.rightPanel.playerScore.text);
            Assert.True(Meld.meldPanel.layoffNotification.activeSelf);
            popup.GreyButtonPressed();
            // The table's jackpot goes with a leave: the player confirms it.
            ConfirmPopup confirm = null;
            Assert.True(session.RunUntil(() => (confirm = GameScene.Find<StatefulConfirmPopup>()) != null, 5));
            confirm.YesButtonPressed();

            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.LOBBY, 10));
            Assert.Empty(session.Server.World.Tables);
            Assert.Null(me.Table);
            Assert.Equal(chips[0] - bet, me.Chips);
            Assert.Equal(chips[1] + bet, opponent.Chips);
            Assert.True(session.RunUntil(() => session.Get<UserModel>().user.chips == me.Chips, 5));
        }

        [Fact]
        public void AfterAGameTheStartPopupsReadyStartsTheNextGameAtTheTable()
        {
            // The opponent's gin on its first draw ends a game of 10 points, as above; the next
            // game is due well after the test's wait, so only the Ready can start it in time.
            session.Server.World.NextGameSeconds = 60;
            Stack(new[] { C(1, 12), C(0, 1), C(1, 2), C(2, 3), C(3, 8), C(0, 11), C(0, 13), C(2, 8), C(2, 10), C(1, 7) },
                new[] { C(0, 5), C(1, 5), C(3, 5), C(1, 9), C(1, 10), C(1, 11), C(3, 1), C(3, 2), C(3, 4), C(2, 6) },
                C(2, 13), C(3, 3));
            SitAndPass(0);
            int firstGame = Game.gameId;
            GameEndPopup end = null;
            Assert.True(session.RunUntil(() => (end = GameScene.Find<GameEndPopup>()) != null, 40));
            Assert.Equal(60, Game.endGameResponse.nextGameTime);
            IPopupManager popups = session.Get<IPopupManager>();
            bool started = false;
            session.Get<StartGameSignal>().AddListener(response => started = true);

            // The end popup's play button brings the start popup with the same opponent.
            end.GreenButtonPressed();
            GameStartPopup start = null;
            Assert.True(session.RunUntil(() => (start = popups.GetActiveGameStartPopup()) != null && start.Kind == GameStartPopup.PopupKind.Start, 10));
            start.GreenButtonPressed();

            Assert.Equal(GameStartPopup.PopupKind.Ready, start.Kind);
            Assert.True(session.RunUntil(() => started && State == FsmState.MY_TURN_PASS, 20));
            Assert.NotEqual(firstGame, Game.gameId);
            Assert.Equal(SceneMeta.Type.PUBLIC_GAME, GinCamera.GetTopScene());
            Assert.Equal(10, Table.hand.CardCount);
            Assert.Null(popups.GetActiveGameStartPopup());
        }

        [Fact]
        public void TheOpponentsFirstMoveWaitsOutTheDeal()
        {
            // The opponent, first to play, can knock at once: it takes the upcard, the two of
            // hearts, for A-2-3 of spades, three fours and 7-8-9 of clubs, and throws the king.
            // The shuffle clip before the deal is art that the code does not time: the opponent's
            // think, here longer than the scene's one-second clip, covers it.
            session.Server.World.BotThinkSeconds = 2;
            Stack(new[] { C(1, 1), C(1, 3), C(1, 6), C(1, 8), C(1, 10), C(1, 12), C(2, 1), C(2, 3), C(2, 5), C(2, 11) },
                new[] { C(0, 1), C(0, 2), C(0, 3), C(1, 4), C(2, 4), C(3, 4), C(2, 7), C(2, 8), C(2, 9), C(1, 13) },
                C(3, 2));
            LobbyScreenView lobby = GameScene.EnterLobby(session);
            bool? dealingAtTheKnock = null;
            session.Get<OpponentPlaySignal>().AddListener(play => dealingAtTheKnock = Table.deck.IsDealing);

            GameScene.CreateTable(lobby);

            // The knock comes after the deal has laid the upcard, and the meld scene shows it.
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.PUBLIC_MELD, 30));
            Assert.False(dealingAtTheKnock);
            Assert.Equal(Game.Opponent.uid, Game.roundFinishResponse.roundResult.meltUser);
        }

        [Fact]
        public void APrivateTableIsLockedForANewGuest()
        {
            LobbyScreenView lobby = GameScene.EnterLobby(session);
            NotificationView notifications = session.Get<INotificationManager>().notificationView;

            lobby.CreatePrivateTable();

            Assert.True(session.RunUntil(() => notifications.currentNotification != null
                && notifications.currentNotification.message.StartsWith("KEEP PLAYING TO UNLOCK", StringComparison.Ordinal), 5));
            session.RunFor(1);
            Assert.Empty(session.Server.World.Tables);
            Assert.Equal(SceneMeta.Type.LOBBY, GinCamera.GetTopScene());
        }

        [Fact]
        public void TheTutorialSeatsThePlayerAtAnOfflineTableAndDealsTheScriptedHand()
        {
            LobbyScreenView lobby = GameScene.EnterLobby(session);

            lobby.TutorialButtonPressed();

            Assert.True(session.RunUntil(() => Game.isTutorialActive && GinCamera.GetTopScene() == SceneMeta.Type.PUBLIC_GAME, 10));
            Assert.Equal(-999, Game.Opponent.uid);
            Assert.Equal(2500, Game.TableInfo.bet);
            TutorialNotificationView sam = null;
            Assert.True(session.RunUntil(() => (sam = Table.tutorialView.tutorialNotificationView) != null && sam.isOpen && sam.greenButtonText.text == "HELLO", 10));
            sam.GreenButtonPressed();
            Assert.True(session.RunUntil(() => sam.isOpen && sam.greenButtonText.text == "GO ON", 10));
            sam.GreenButtonPressed();

            Assert.True(session.RunUntil(() => Table.hand.CardCount == 10 && !Table.deck.IsDealing, 20));
            Assert.Equal(new[] { 2, 3, 13, 18, 19, 21, 35, 38, 46, 51 }, Table.hand.cards.Where(c => c != null).Select(c => c.RawIndex).OrderBy(c => c));
            Assert.Empty(session.Server.World.Tables);
        }
    }
}
