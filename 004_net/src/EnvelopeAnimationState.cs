using UnityEngine;

public class EnvelopeAnimationState: StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The envelope hides itself when its animation state exits.
        animator.gameObject.SetActive(false);
    }
}
