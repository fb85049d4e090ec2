/*
 * Shakes the camera vertically by adding the shake curve's value to its Y position for 0.3
 * seconds. A new Shake call stops any running shake and puts the camera back at the saved rest
 * position first, so overlapping shakes never build on a displaced position. The two audio sources
 * are not used here.
 */
using System.Collections;
using UnityEngine;

public class CameraScript : MonoBehaviour {
    private const float SHAKE_DURATION = 0.3f;

    public AnimationCurve shake;

    public AudioSource soundSource;
    public AudioSource musicSource;

    private Coroutine shakeCoroutine;
    private Vector3 shakeRestPosition;

    public void Shake() {
        if (shakeCoroutine != null) {
            StopCoroutine(shakeCoroutine);
            transform.position = shakeRestPosition;
        }
        shakeCoroutine = StartCoroutine(ShakeCoroutine());
    }

    private IEnumerator ShakeCoroutine() {
        float elapsedTime = 0.0f;
        Vector3 initialPosition = transform.position;
        shakeRestPosition = initialPosition;

        while (elapsedTime < SHAKE_DURATION) {
            elapsedTime += Time.deltaTime;

            // t runs from 0 toward 1 over the shake. For example, frames of 0.1 seconds give t
            // values of about 0.33, 0.67 and 1.0, and the last frame can push t past 1.
            float t = elapsedTime / SHAKE_DURATION;
            transform.position = initialPosition + new Vector3(0.0f, shake.Evaluate(t), 0.0f);
            yield return null;
        }
        shakeCoroutine = null;
    }
}
