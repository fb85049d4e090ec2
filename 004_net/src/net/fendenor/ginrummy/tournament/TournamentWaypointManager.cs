/*
 * Lays out the tournament path from TournamentModel; Start hands the serialized waypoint array to
 * the model. ShowPath walks steps 0 to StepSize-1. A step with a pending gift gets its gift sprite
 * and a due date, and the claimed gift's step keeps its gift sprite. Every other step becomes a
 * plain node, active from the current step onward and inactive before it, with any leftover due
 * date destroyed. Last, a best-record marker is attached once, on a suitable plain node.
 */
using System;
using Fabric.Crashlytics;
using net.fendenor.gaminglib;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentWaypointManager : View
    {
        [SerializeField] private TournamentWaypoint[] waypoints;
        [SerializeField] private GameObject bestRecordPrefab;

        [Inject] public TournamentModel TournamentModel { get; set; }

        [SerializeField] private GameObject dueDatePrefab;
        private GameObject bestRecord;

        protected override void Start()
        {
            base.Start();
            TournamentModel.Waypoints = waypoints;
        }

        public void ShowPath()
        {
            // waypoints needs at least StepSize entries, or the indexing below throws.
            for (int step = 0; step < TournamentConstants.StepSize; step++)
            {
                var gift = TournamentModel.GetGiftModel(step);
                if (gift != null)
                {
                    SetAsGift(step, gift);
                }
                else if (TournamentModel.ClaimedGift != null && TournamentModel.ClaimedGift.step == step)
                {
                    // A claimed gift keeps its chest or coin icon, but no countdown is set up for
                    // it.
                    waypoints[step].SetType(step, GetGiftWaypointType(TournamentModel.ClaimedGift.type));
                }
                else
                {
                    SetAsDefault(step);
                }
            }

            ShowBestRecord();
        }

        private void SetAsGift(int i, TournamentGiftModel giftModel)
        {
            var waypoint = waypoints[i];
            waypoint.SetType(i, GetGiftWaypointType(giftModel.type));
            ShowGiftDueDate(waypoint, giftModel.remainingTime);
        }

        /// <summary>
        /// Any string other than the three exact, case-sensitive chest names maps to CoinPack; a
        /// null type throws on Equals.
        /// </summary>
        private WaypointType GetGiftWaypointType(string type)
        {
            if (type.Equals("BRONZE_CHEST"))
            {
                return WaypointType.BronzeChest;
            }

            if (type.Equals("SILVER_CHEST"))
            {
                return WaypointType.SilverChest;
            }

            if (type.Equals("GOLD_CHEST"))
            {
                return WaypointType.GoldenChest;
            }

            return WaypointType.CoinPack;
        }

        private void SetAsDefault(int i)
        {
            var waypoint = waypoints[i];
            var dueDate = waypoint.GetDueDate();
            if (dueDate != null)
            {
                // Removes a due date left from an earlier ShowPath on a step that no longer holds
                // a gift.
                Destroy(dueDate.gameObject);
            }

            waypoints[i].SetType(i, WaypointType.Default);

            // Steps at or after the current one are still ahead: with CurrentStep 3, steps from 3
            // onward are active and steps 0 to 2 inactive.
            if (i >= TournamentModel.CurrentStep)
            {
                waypoints[i].Activate();
            }
            else
            {
                waypoints[i].Deactivate();
            }
        }

        private void ShowGiftDueDate(TournamentWaypoint waypoint, long remainingTime)
        {
            TimeSpan remainingTimeSpan;
            try
            {
                // FromSeconds throws for values outside TimeSpan's range; such a gift is reported
                // to Crashlytics and keeps its sprite but gets no due date.
                remainingTimeSpan = TimeSpan.FromSeconds(remainingTime);
            }
            catch (Exception e)
            {
                Crashlytics.RecordCustomException("TimeSpan parse exception", "Failed to parse remaning time of gift due date. Value was: " + remainingTime, e.StackTrace);
                return;
            }

            var dueDate = waypoint.GetDueDate();
            if (dueDate == null)
            {
                // Created on first use, 0.85 units above the waypoint as its child; later calls
                // reuse the child found by GetDueDate.
                var dueDateObject = Instantiate(dueDatePrefab);
                dueDateObject.transform.SetParent(waypoint.transform);
                dueDateObject.transform.localPosition = new Vector3(0f, 0.85f, 0f);
                dueDate = dueDateObject.GetComponent<TournamentGiftDueDate>();
            }

            // If the prefab has no TournamentGiftDueDate, the new object stays but nothing is
            // updated or shown.
            if (dueDate == null)
            {
                return;
            }

            // Hidden while the time is set; it becomes visible and counts down only while the
            // player's tournament is active or lost.
            dueDate.gameObject.SetActive(false);
            dueDate.SetRemainingTime(remainingTimeSpan);

            bool shouldShowCountdown = TournamentModel.IsPlayerTournamentActive || TournamentModel.IsPlayerTournamentLost;
            if (shouldShowCountdown)
            {
                dueDate.gameObject.SetActive(true);
                dueDate.StartCountdown();
            }
        }

        private void ShowBestRecord()
        {
            int bestRecord = TournamentModel.BestRecord;

            // Only indices 0 to 11 are accepted as waypoint slots here.
            if (bestRecord >= 12 || bestRecord < 0)
            {
                return;
            }

            var waypoint = waypoints[bestRecord];

            // Placed at most once per manager, and only on a plain node still ahead of the player:
            // best record 7 with current step 4 shows the marker, while current step 7 does not.
            if (this.bestRecord == null && bestRecord < 12 && bestRecord >= 0 &&
                waypoint != null &&
                waypoint.GetType() == WaypointType.Default &&
                TournamentModel.CurrentStep < bestRecord)
            {
                this.bestRecord = Instantiate(bestRecordPrefab);
                var bestRecordTransform = this.bestRecord.transform;
                bestRecordTransform.SetParent(waypoint.transform);
                bestRecordTransform.localPosition = new Vector3(0f, 0.65f, 0f);
                // Scale is set after parenting, so the marker keeps unit local scale under the
                // waypoint.
                bestRecordTransform.localScale = GinRummyConstants.VECTOR_ONE;
            }
        }

        /// <summary>
        /// No bounds check: step must be a valid waypoint index.
        /// </summary>
        public Vector3 GetPosition(int step)
        {
            return waypoints[step].transform.position;
        }

        public void SetStepInactive(int step)
        {
            waypoints[step].Deactivate();
        }

        public void SetStepActive(int step)
        {
            waypoints[step].Activate();
        }
    }
}
