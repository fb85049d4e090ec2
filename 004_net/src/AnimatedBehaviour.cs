using UnityEngine;


public class AnimatedBehaviour : StateMachineBehaviour
{
    // OnStateExit is called on the last frame of the animation
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Make sure that we don't let the message through if the emotion ran its course (ie time is up and the emoticon cell is gone)
        var emoticonCell = animator.GetComponentInParent<EmoticonCell>();
        // No EmoticonCell above this animator means its cell is gone, so the leftover emoticon
        // object is stopped and destroyed.
        if (emoticonCell == null)
        {
            animator.StopPlayback();
            Destroy(animator.gameObject);
        }
    }
}
