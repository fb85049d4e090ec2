using UnityEngine;

namespace net.fendenor.ginrummy.game
{
public class Shuffle : MonoBehaviour
{
	public Sprite firstFrame;

	public void ShuffleDidEnd()
	{
		GetComponent<SpriteRenderer>().sprite = firstFrame;
		// Puts the first frame back so the next shuffle starts from the beginning.
		base.gameObject.GetComponentInParent<GameScreenView>().OnShuffleEnd(true);
	}
}
}
