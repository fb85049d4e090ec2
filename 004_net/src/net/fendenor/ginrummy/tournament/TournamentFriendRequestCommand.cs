/*
 * Decides whether tournament friend data must be fetched again. It sends a new request when the
 * model flags an update, when it has no retrieval time yet, or when the last retrieval is at least
 * Cooldown seconds old. Otherwise it dispatches the friend signal so the cached list is shown.
 */
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentFriendRequestCommand : Command
    {
        private const float Cooldown = 8f;
        
        [Inject] public INetworkService           NetworkService    { get; set; }
        [Inject] public TournamentModel           TournamentModel   { get; set; }
        [Inject] public TournamentFriendSignal    TournamentFriendSignal { get; set; }
        [Inject] public IPeakLogger               PeakLogger        { get; set; }
        
        public override void Execute()
        {
            // Retrieved at 100 s and now 105 s gives 5 s, under the 8 s cooldown, so cached data
            // is used.
            var timeSinceRequestSent = Time.realtimeSinceStartup - TournamentModel.LatestFriendsRetrieveTime;
            if (TournamentModel.HasUpdateForFriendList ||
                TournamentModel.LatestFriendsRetrieveTime.Equals(0f) ||
                timeSinceRequestSent >= Cooldown)
            {
                var request = new TournamentFriendRequest();
                NetworkService.Send(request);
            }
            else
            {
                PeakLogger.I($"Showing friends with old data. Latest request was {timeSinceRequestSent} seconds ago.");
                TournamentFriendSignal.Dispatch();
            }
        }
    }
}
