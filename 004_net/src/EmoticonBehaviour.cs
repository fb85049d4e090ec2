using UnityEngine;

public class EmoticonBehaviour : StateMachineBehaviour
{
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// An emoticon outside an EmoticonCell is a one-off instance, so its parent object is
		// destroyed when the animation state ends.
		var parentCell = animator.GetComponentInParent<EmoticonCell>();
		if(parentCell == null)
		{
			animator.StopPlayback();
			Destroy(animator.gameObject.transform.parent.gameObject);
		}
	}
}
