/*
 * Pairs a message string with a position that defaults to the zero vector.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
public struct TutorialText
{
	public string message;

	public Vector2 position;

	public TutorialText(string message, Vector2 position = default(Vector2))
	{
		this.message = message;
		this.position = position;
	}
}
}
