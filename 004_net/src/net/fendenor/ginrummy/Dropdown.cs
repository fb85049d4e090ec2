/*
 * Animates a container's vertical scale between 0 and 1 over 0.35 seconds, and the container
 * starts collapsed. Each press flips isOpen and then starts ToggleDropdown, which reads the new
 * value. Choosing a category also closes an open list and copies that button's child label into
 * chosenCategoryText.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace net.fendenor.ginrummy {

    public class Dropdown : MonoBehaviour
    {
        public RectTransform containerTransform;
        public Button downButton;
        public TextMeshProUGUI chosenCategoryText;
        public bool isOpen = false;

        private void Awake()
        {
            containerTransform.localScale = new Vector3(containerTransform.localScale.x, 0f, containerTransform.localScale.z);
        }

        public IEnumerator ToggleDropdown()
        {
            float currentDuration = 0f;
            float duration = 0.35f;

            // downButton hides as the list starts opening and comes back only after the list has
            // finished closing.
            if (isOpen)
            {
                downButton.gameObject.SetActive(false);
            }

            while (currentDuration <= duration)
            {
                currentDuration += Time.deltaTime;
                Vector3 scaleVector = containerTransform.localScale;

                // Each frame eases from the current scale toward the target. The loop exits only
                // after currentDuration has passed 0.35, so on the last frame the ratio is above
                // 1. Mathf.Lerp clamps that ratio, so the last frame lands exactly on 0 or 1.
                scaleVector.y = Mathf.Lerp(scaleVector.y, isOpen ? 1 : 0, currentDuration/duration);
                containerTransform.localScale = scaleVector;

                yield return null;
            }

            if (!isOpen)
            {
                downButton.gameObject.SetActive(true);
            }
        }

        public void DropdownButtonPressed()
        {
            isOpen = !isOpen;
            StartCoroutine(ToggleDropdown());
        }

        public void CategoryButtonPressed(Button button)
        {
            DropdownButtonPressed();
            chosenCategoryText.text = button.GetComponentInChildren<TextMeshProUGUI>().text;
        }

    }
}
