/*
 * A Unity button that switches between normal and pressed side images, offsets its content while
 * pressed, and runs a looping pulse scale tween. SetState maps each ButtonState to visibility,
 * colours, pulse and interactability. The pulse tween carries the id ButtonTween and is paused and
 * restarted through DOTween by that id, so any other tween with the same id is affected too.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.tournament
{
   [Serializable]
   public class TournamentPlayButton : Button
   {
      public Image normalLeftImage;
      public Image normalRightImage;
      public Image pressedLeftImage;
      public Image pressedRightImage;
      public RectTransform content;
      public float yChangeOnPress;
      /// <summary>
      /// Both positions are computed once in Awake, from the content's starting anchored position
      /// plus yChangeOnPress. DoStateTransition moves the content between them.
      /// </summary>
      private Vector2 initialContentPosition;
      private Vector2 pressedContentPosition;
      private ButtonState currentState;
      /// <summary>
      /// Records whether the content sits at the pressed position, so repeated Pressed or
      /// non-pressed transitions do not apply the offset again.
      /// </summary>
      private bool pressed;
      private RectTransform selfTransform;
      public TextMeshProUGUI topText;
      
      readonly Color enabledColor = new Color(1,1,1,1);
      /// <summary>
      /// Dark green at full alpha, tweened onto all four side images for CancelSearch.
      /// </summary>
      readonly Color disabledColor = new Color(0,0.4f,0,1);
      readonly Color disabledTextColor = new Color(0.8f,0.8f,0.8f,1);

      readonly float colorChangeDuration = 0.5f;
      public ButtonState CurrentState
      {
         get => currentState;
         set => currentState = value;
      }

      /// <summary>
      /// Caches the transform and both content positions before the pulse starts. Awake reads
      /// content without a null check, so it has to be assigned.
      /// </summary>
      protected override void Awake()
      {
         base.Awake();
         selfTransform = GetComponent<RectTransform>();
         initialContentPosition = content.anchoredPosition;
         pressedContentPosition = initialContentPosition + new Vector2(0, yChangeOnPress);
         Animate();
      }

      /// <summary>
      /// After a 0.4 s delay, scales to 1.05 over 0.6 s and back again, repeating forever through
      /// the Yoyo loop type with -1 loops.
      /// </summary>
      private void Animate()
      {
         selfTransform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.6f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCirc)
            .SetId("ButtonTween").SetDelay(0.4f).Play();
      }

      /// <summary>
      /// Join, Play, NotEnoughChips, Collect, ClaimGift and LowLevel show the button with
      /// full-colour images, restart the pulse and enable clicks. Hidden stops the pulse and
      /// deactivates the button. CancelSearch shows dark colours with no pulse but stays clickable.
      /// Disabled shows the button without a pulse and without changing colours, and blocks clicks.
      /// Any other value throws.
      /// </summary>
      public void SetState(ButtonState state)
      {
         currentState = state;
         
         switch (state)
         {
            case ButtonState.Join:
            case ButtonState.Play:
            case ButtonState.NotEnoughChips:
            case ButtonState.Collect:
            case ButtonState.ClaimGift:
            case ButtonState.LowLevel:
               Show();
               SetEnabledColors();
               RestartAnimation();
               
               interactable = true;
               break;
            case ButtonState.Hidden:
               CompleteAnimation();
               Hide();
               
               interactable = false;
               break;
            case ButtonState.CancelSearch:
               Show();
               SetDisabledColors();
               CompleteAnimation();
               interactable = true;
               break;
            case ButtonState.Disabled:
               Show();
               CompleteAnimation();
               interactable = false;
               break;
            default:
               throw new ArgumentOutOfRangeException(nameof(state), state, null);
               
         }
      }
      /// <summary>
      /// The text colour changes at once, while the images fade over colorChangeDuration.
      /// </summary>
      private void SetEnabledColors()
      {
         pressedLeftImage.DOColor(enabledColor, colorChangeDuration);
         pressedRightImage.DOColor(enabledColor, colorChangeDuration);
         normalLeftImage.DOColor(enabledColor, colorChangeDuration);
         normalRightImage.DOColor(enabledColor, colorChangeDuration);
         topText.color = enabledColor;
      }
      
      private void SetDisabledColors()
      {
         pressedLeftImage.DOColor(disabledColor, colorChangeDuration);
         pressedRightImage.DOColor(disabledColor, colorChangeDuration);
         normalLeftImage.DOColor(disabledColor, colorChangeDuration);
         normalRightImage.DOColor(disabledColor, colorChangeDuration);

         topText.color = disabledTextColor;
      }

      /// <summary>
      /// Pauses every tween that has the ButtonTween id, then eases this button back to unit scale
      /// over 0.4 s so that it does not stay mid-pulse.
      /// </summary>
      public void CompleteAnimation()
      {
         DOTween.Pause("ButtonTween");
         selfTransform.DOScale(GinRummyConstants.VECTOR_ONE, 0.4f);
      }

      private void RestartAnimation()
      {
         DOTween.Restart("ButtonTween");
      }

      private void Hide()
      {
         gameObject.SetActive(false);
      }

      private void Show()
      {
         gameObject.SetActive(true);
      }
      public void SetText(string newTopText)
      {
         topText.text = newTopText;
      }
      /// <summary>
      /// Selectable calls this on each selection state change. Pressed shows the pressed images and
      /// offsets the content by yChangeOnPress; every other state shows the normal images and
      /// restores the content. If any side image is unassigned, it logs a message and leaves the
      /// images as they are.
      /// </summary>
      protected override void DoStateTransition(SelectionState state,bool instant)
      {
         base.DoStateTransition(state, instant);
         if (normalLeftImage == null || normalRightImage == null || pressedLeftImage == null ||
             pressedRightImage == null)
         {
            Debug.Log("Image values can not be null on " + name);
            return;
         }
         if (state == SelectionState.Pressed)
         {
            normalLeftImage.enabled = false;
            normalRightImage.enabled = false;
            pressedLeftImage.enabled = true;
            pressedRightImage.enabled = true;

            if (content != null)
            {
               if (!pressed)
               {
                  content.anchoredPosition = pressedContentPosition;
                  pressed = true;
               }
            }
         }
         else
         {
            normalLeftImage.enabled = true;
            normalRightImage.enabled = true;
            pressedLeftImage.enabled = false;
            pressedRightImage.enabled = false;

            if (content != null)
            {
               if (pressed)
               {
                  content.anchoredPosition = initialContentPosition;
                  pressed = false;
               }
            }
         }
      }
   }
}
