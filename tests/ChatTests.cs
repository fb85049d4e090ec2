using System.Collections.Generic;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// In-game chat: the table's chat panel sends an emoticon, the server stand-in hands it to the
    /// table, and its echo reaches the chat signals.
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
    }
}
