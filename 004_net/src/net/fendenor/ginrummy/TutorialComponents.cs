/*
 * Holds an array of GameObjects plus two canvases, frontObjectCanvas and maskCanvas, passed
 * together through a single constructor.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
public struct TutorialComponents
{
	public GameObject[] frontObjects;

	public Canvas frontObjectCanvas;

	public Canvas maskCanvas;

	public TutorialComponents(GameObject[] frontObjects, Canvas frontObjectCanvas, Canvas maskCanvas)
	{
		this.frontObjects = frontObjects;
		this.frontObjectCanvas = frontObjectCanvas;
		this.maskCanvas = maskCanvas;
	}
}
}
