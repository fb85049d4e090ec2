/*
 * Gives a UI Image or a SpriteRenderer its own copy of a shine material and tweens the copy's
 * _ShineLocation from 0 to 1, optionally back and forth forever. Reset adds the needed renderer
 * and falls back to the "Shine" material from Resources. Start then copies the material, assigns
 * it and starts the shine, and OnDestroy stops it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class Shine : MonoBehaviour
    {
        [SerializeField]
        private Material shineMaterial;

        [Range(0f, 1f)]
        [SerializeField]
        private float shineWidth;

        [SerializeField]
        private float duration;

        [SerializeField]
        private float delay;

        [SerializeField]
        private bool shouldLoop;

        private Material material;

        private void Start()
        {
            // Unity also calls a method named Reset when the component is added or reset in the
            // editor; calling it here runs it at play time too, so a missing renderer is added
            // then as well.
            Reset();

            if (shineMaterial == null)
            {
                Debug.LogError("Shine material is not assigned to game object: " + gameObject.name);
                return;
            }
            // A copy, so tweening its properties does not change the shared material asset or
            // other objects using it.
            material = new Material(shineMaterial);

            SetMaterial();
            StartShining();
        }

        private void OnDestroy()
        {
            StopShining();
        }

        public void StartShining()
        {
            if (material == null)
            {
                return;
            }
            material.SetFloat("_ShineWidth", shineWidth);
            material.SetFloat("_ShineLocation", 0f);
            // Sweeps _ShineLocation from 0 to 1 over duration after delay; with shouldLoop it
            // repeats forever, and yoyo sends it back toward 0 on every other pass.
            material
                .DOFloat(1f, "_ShineLocation", duration)
                .SetLoops(shouldLoop ? -1 : 0, LoopType.Yoyo)
                .SetDelay(delay);
        }

        public void StopShining()
        {
            if (material == null)
            {
                return;
            }

            // Kills this material's tweens without jumping them to their end, then zeroes location
            // and width.
            material.DOKill(false);
            material.SetFloat("_ShineLocation", 0f);
            material.SetFloat("_ShineWidth", 0f);
        }

        private void SetMaterial()
        {
            if (material == null)
            {
                return;
            }

            // A RectTransform marks a UI object, which draws through an Image; otherwise a
            // SpriteRenderer is used, matching what Reset adds.
            if (GetComponent<RectTransform>() != null)
            {
                Image image = GetComponent<Image>();
                image.material = material;
            }
            else
            {
                SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
                spriteRenderer.material = material;
            }
        }

        private void Reset()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                Image image = GetComponent<Image>();
                if (image == null)
                {
                    gameObject.AddComponent<Image>();
                }
            }
            else
            {
                SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
                if (spriteRenderer == null)
                {
                    gameObject.AddComponent<SpriteRenderer>();
                }
            }

            if (shineMaterial == null)
            {
                Material material = (Material)Resources.Load("Shine");
                shineMaterial = material;
            }
        }
    }
}
