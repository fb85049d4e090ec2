/*
 * Switches a tournament chest between three mutually exclusive visuals (open, closed and animated)
 * by activating exactly one of three serialized objects per call. AnimateVictory shows the
 * animated one. ResumeAnimation forwards to the animation controller, which restarts the animator
 * and stops coin particles left over from a paused run.
 */
using net.fendenor.ginrummy.tournament;
using UnityEngine;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentChest : MonoBehaviour
    {
        [SerializeField]
        private GameObject chestOpened;

        [SerializeField]
        private GameObject chestClosed;

        [SerializeField]
        private GameObject chestAnimated;

        [SerializeField]
        private TournamentChestAnimationController animController;
        
        public void SetAsOpen()
        {
            chestOpened.SetActive(true);
            chestClosed.SetActive(false);
            chestAnimated.SetActive(false);
        }

        public void SetAsClosed()
        {
            chestOpened.SetActive(false);
            chestClosed.SetActive(true);
            chestAnimated.SetActive(false);
        }

        public void AnimateVictory()
        {
            chestOpened.SetActive(false);
            chestClosed.SetActive(false);
            chestAnimated.SetActive(true);
        }

        public void ResumeAnimation()
        {
            animController.OnResumeEvent();
        }
    }
}
