using System.Collections.Generic;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using UnityEngine.UI;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// In-game chat: the table's chat panel sends an emoticon or a typed line, the server stand-in
    /// hands it to the table, and its echo reaches the chat signals and the bubbles.
    /// </summary>
    public class ChatTests : GameTest
    {
        public ChatTests()
        {
            session.Server.World.GameStartSeconds = 60;
        }

        [Fact]
        public void ChatPanelEmoticonsComeBackFromTheTable()
        {
            LobbyScreenView lobby = GameScene.EnterLobby(session);
            bool joined = false;
            session.Get<JoinTableSignal>().AddListener(() => joined = true);
            GameScene.CreateTable(lobby);
            Assert.True(session.RunUntil(() => joined));
            List<int> mine = new List<int>();
            List<int> animated = new List<int>();
            session.Get<PlayerEmoticonSignal>().AddListener(mine.Add);
            session.Get<AnimatedEmoticonSignal>().AddListener(animated.Add);
            ChatPanelView chat = GameScene.Find<GameScreenView>().chatPanelView;

            // A plain emoticon goes out as its chat text and comes back as the player's emoticon.
            chat.EmoticonPressed(EmoticonCell.CellType.NORMAL, 2, 0);
            Assert.True(session.RunUntil(() => mine.Count == 1));
            Assert.Equal(2, mine[0]);

            // An animated one goes out by its id.
            chat.EmoticonPressed(EmoticonCell.CellType.ANIMATED, 5, 0);
            Assert.True(session.RunUntil(() => animated.Count == 1));
            Assert.Equal(5, animated[0]);
        }

        [Fact]
        public void ATypedLineComesBackInThePlayersBubble()
        {
            session.Server.World.GameStartSeconds = 0.2;
            LobbyScreenView lobby = GameScene.EnterLobby(session);
            // The table's chat bar and its two bubbles (on UI objects), as the game scene holds them.
            GameScreenView table = GameScene.Find<GameScreenView>();
            ChatView chat = session.AddView<ChatView>(table);
            ChatBubble mine = session.AddView<UnityEngine.RectTransform>(table).gameObject.AddComponent<ChatBubble>();
            ChatBubble theirs = session.AddView<UnityEngine.RectTransform>(table).gameObject.AddComponent<ChatBubble>();
            theirs.isOpponent = true;
            bool started = false;
            session.Get<StartGameSignal>().AddListener(response => started = true);
            GameScene.CreateTable(lobby);
            Assert.True(session.RunUntil(() => started && session.Get<IPopupManager>().GetActiveGameStartPopup() == null, 20));

            chat.GetComponentInChildren<InputField>(true).text = "good luck";
            chat.SendButtonPressed();

            // The stand-in's opponent does not chat, so only the player's bubble shows a line.
            Assert.True(session.RunUntil(() => mine.chatText.text == "good luck", 5));
            Assert.True(string.IsNullOrEmpty(theirs.chatText.text));
        }
    }
}
