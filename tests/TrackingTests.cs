/*
 * Checks that tracking calls queued before a guest signs in reach the server account. Each call is
 * flattened to "type counter kingdom" text, then the first call and three other expected calls are
 * checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GinRummy.GameServer;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// Tracking: what the batched track service queues from start-up to sign-in reaches
    /// the tracking endpoint under the signed-in player's token.
    /// </summary>
    public class TrackingTests : GameTest
    {
        [Fact]
        public void TheCallsQueuedSinceStartUpAreSentOnceThePlayerSignsIn()
        {
            session.LoginAsGuest();
            Account account = session.ServerAccount();
            // Tracked is read only while holding World.Sync, the same lock used for the copy
            // below.
            Assert.True(session.RunUntil(() => { lock (session.Server.World.Sync) { return account.Tracked.Count > 0; } }));
            List<string> sent;
            lock (session.Server.World.Sync)
            {
                // Copying under the lock lets the assertions run on a fixed snapshot.
                sent = account.Tracked.Select(Describe).ToList();
            }
            Assert.Equal("count session started", sent[0]);
            Assert.Contains("count first_user_funnel app_init", sent);
            Assert.Contains("count first_user_funnel socket", sent);
            Assert.Contains("count login success", sent);
        }

        private static string Describe(JsonObject call)
        {
            JsonNode data = call["data"];
            JsonNode taxonomy = data["taxonomy"];
            // For example, type count, counter login and Kingdom success give "count login
            // success". A call without a taxonomy ends in a trailing space.
            return call["type"] + " " + data["counter"] + " " + (taxonomy == null ? "" : (string)taxonomy["Kingdom"]);
        }
    }
}
