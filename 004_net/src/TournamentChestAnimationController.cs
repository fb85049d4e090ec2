using UnityEngine;

/// <summary>
/// Driven by animation events that freeze and resume the chest animator.
/// </summary>
public class TournamentChestAnimationController : MonoBehaviour
{
    [SerializeField]
    private Animator chestAnimator;
    
    [SerializeField]
    private ParticleSystem chestCoins;
    
    public void OnPauseEvent() {
        // Speed zero holds the current frame instead of resetting the animation.
        chestAnimator.speed= 0;
    }
    
    public void OnResumeEvent() {
        chestAnimator.speed = 1;
        
        // In normal gameplay this animation is paused after every victory, because it should stay open.
        // This paused animation causes old particles to still be visible when it resumes from the menu.
        chestCoins.Stop();
    }
}
