/*
 * Bundles an animation type with an optional parent RectTransform and offset, which default to
 * null and zero.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
public struct TutorialAnimation
{
	public AnimationType type;

	public RectTransform parentRect;

	public Vector2 offset;

	public TutorialAnimation(AnimationType type, RectTransform parentRect = null, Vector2 offset = default(Vector2))
	{
		this.type = type;
		this.parentRect = parentRect;
		this.offset = offset;
	}
}
}
