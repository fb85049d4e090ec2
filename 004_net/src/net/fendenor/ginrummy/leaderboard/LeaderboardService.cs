/*
 * Fetches the leaderboard JSON over HTTP and keeps the last parsed response as a cache.
 * FetchLeaderboard goes to the network if nothing was requested yet or more than 100 seconds of
 * Time.time have passed since the last request; otherwise it hands back the cached response. A
 * login success resets both timestamps, so the next call fetches again. The daily countdown is the
 * server's daily.time minus the seconds elapsed since that response arrived.
 */
using System.Collections.Generic;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using UnityEngine;

namespace net.fendenor.ginrummy.leaderboard {

    [System.Serializable]
    public class LeaderboardResponse {
        public DailyLeaderboard daily;
        public Top25Leaderboard top25;
    }

    [System.Serializable]
    public class DailyLeaderboard {
        public long time;
        public List<Friend> user_list;
    }

    [System.Serializable]
    public class Top25Leaderboard {
        public List<Friend> user_list;
    }

    public interface ILeaderboardService {
        void FetchLeaderboard(System.Action<LeaderboardResponse> callback);
        long GetRemainingSecondsForDailyLeaderboard();
    }

    public class LeaderboardService : ILeaderboardService {
        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public LoginSuccessSignal loginSuccessSignal { get; set; }

        private LeaderboardResponse leaderboardResponse;
        private float lastFetchRequestTime = 0;
        private float leaderboardResponseTime = 0;

        private const float LEADERBOARD_CACHE_SECONDS = 100f;

        [PostConstruct]
        public void Initialize() {
            loginSuccessSignal.AddListener((loginType, loginResponse) => {
                lastFetchRequestTime = 0;
                leaderboardResponseTime = 0;
            });
        }

        public void FetchLeaderboard(System.Action<LeaderboardResponse> callback) {
            if (ShouldFetchNewData()) {
                // The request time is set before sending, so calls within the next 100 seconds
                // take the cached branch even while this request is still pending.
                lastFetchRequestTime = Time.time;
                HttpRequest request = new HttpRequest.PeakBuilder(appModel.LeaderboardUrl, RequestMethod.GET).Build();
                httpClient.Send(request, (httpResponse) => {
                    var leaderboardResponse = JsonUtility.FromJson<LeaderboardResponse>(httpResponse.Text);
                    // If the body parses to null, neither the cache nor the callback is touched.
                    if (leaderboardResponse != null) {
                        this.leaderboardResponse = leaderboardResponse;
                        this.leaderboardResponseTime = Time.time;
                        callback(this.leaderboardResponse);
                    }
                });
            } else {
                // This branch can hand the callback null when no response has been stored yet.
                callback(leaderboardResponse);
            }
        }

        public long GetRemainingSecondsForDailyLeaderboard() {
            if (leaderboardResponse == null) {
                return 0;
            }
            float timePassedFromRequest = Time.time - leaderboardResponseTime;
            // Example: a daily.time of 3600 and a response 30.7 seconds ago give 3600 - 30 = 3570.
            // The elapsed time is truncated, and the result can fall below zero.
            return leaderboardResponse.daily.time - (long)timePassedFromRequest;
        }

        private bool ShouldFetchNewData() {
            return lastFetchRequestTime == 0 || (lastFetchRequestTime + LEADERBOARD_CACHE_SECONDS) < Time.time;
        }
    }
}
