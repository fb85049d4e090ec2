/*
 * Tournament table header. UpdateTableInfo picks the step and round sprites from the model's
 * current step, and FadeIn and FadeOut tween the canvas group alpha.
 */
using DG.Tweening;
using net.fendenor.gaminglib.util;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentTableInfoView : View
    {
        [SerializeField] private Image roundStepImage;
        [SerializeField] private Image roundTitleImage;
        [SerializeField] private Sprite[] roundStepSprites;
        [SerializeField] private Sprite[] roundTitleSprites;
        
        [SerializeField] private CanvasGroup canvasGroup;

        [Inject] public TournamentModel TournamentModel { get; set; }

        public void UpdateTableInfo()
        {
            // CurrentStep indexes roundStepSprites directly, so it must lie within that array.
            roundStepImage.sprite = roundStepSprites[TournamentModel.CurrentStep];
            // Four steps share one round title: for example, step 5 gives 5 / 4 = 1, the second
            // title sprite.
            roundTitleImage.sprite = roundTitleSprites[TournamentModel.CurrentStep / 4];
        }

        public void FadeIn(float duration = 0.5f)
        {
            canvasGroup.DOFade(1, duration);
        }

        public void FadeOut(float duration = 0.5f)
        {
            canvasGroup.DOFade(0, duration);
        }
    }
}
