/*
 * Drives a pulsing highlight on a button. While the button is released, a coroutine samples
 * glowLoop every frame and applies that value both as the glow image's alpha and as extra scale.
 * Pressing or hiding the button stops the pulse and resets alpha and scale. The coroutine handle
 * lives in one field, so each restart stops the previous loop first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TableInfoButton : MonoBehaviour
{
    const float GROW = 0.1f;

    public Image glow;
    public AnimationCurve glowLoop;
    IEnumerator glowCoroutine;

    public float glowCycleDuration = 1f;

    public void Show()
    {
        gameObject.SetActive(true);

        // StartCoroutine cannot run on an object that is inactive in the hierarchy, so the pulse
        // only starts when every parent is active too.
        if (gameObject.activeInHierarchy)
            OnButtonReleased();
    }

    public void Hide()
    {
        OnButtonPressed();
        gameObject.SetActive(false);
    }

    public void OnButtonPressed()
    {
        SetGlowAlpha(0f);
        SetGrow(0f);

        if (glowCoroutine != null)
            StopCoroutine(glowCoroutine);
    }

    public void OnButtonReleased()
    {
        SetGlowAlpha(0f);
        SetGrow(0f);

        if (glowCoroutine != null)
            StopCoroutine(glowCoroutine);

        glowCoroutine = Glow();
        StartCoroutine(glowCoroutine);
    }

    public IEnumerator Glow()
    {
        float time = 0f;

        while (true)
        {
            time += Time.deltaTime;

            // The modulo wraps elapsed time into a 0..1 position within each cycle: with
            // glowCycleDuration 1 and time 2.3, the curve is sampled at 0.3.
            float t = glowLoop.Evaluate((time / glowCycleDuration) % 1f);
            SetGlowAlpha(t);
            SetGrow(t);

            yield return null;
        }
    }

    private void SetGlowAlpha(float a)
    {
        Color c = new Color(glow.color.r, glow.color.g, glow.color.b, a);
        glow.color = c;
    }

    private void SetGrow(float s)
    {
        // GROW caps the enlargement: a curve value of 1 gives a scale of 1.1 on each axis.
        s *= GROW;
        Vector3 g = new Vector3(s, s, s);
        this.transform.localScale = Vector3.one + g;
    }
}
