/*
 * Prepares the object for overlay display by showing the glow, playing the "Overlay" animator
 * state and resetting local scale to one.
 */
using UnityEngine;
public class AnimatedEmoticonScript : MonoBehaviour
{
	public GameObject glow;

	public Animator bodyAnimator;

	public void InitForOverlay()
	{
		glow.SetActive(true);
		bodyAnimator.Play("Overlay");
		base.gameObject.transform.localScale = Vector3.one;
	}
}
