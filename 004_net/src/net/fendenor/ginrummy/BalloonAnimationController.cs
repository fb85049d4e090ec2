/*
 * Animates the two deadwood point balloons at the end of a hand and adds the score difference to
 * the winner's score label. GetBaloonAnimationChain resets both balloons and aims their splines.
 * It then builds a CoroutineChain that shows both balloons, merges them and links MoveBalloons.
 * MoveBalloons hides the loser, flies the winner along its path and updates the label. The chain
 * is kept in a field so SkipAnimations can stop it before Reset hides both balloons again.
 */
using System;
using System.Collections;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.bezier;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.meld;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy {
    public class BalloonAnimationController : strange.extensions.mediation.impl.View {
        public const float ANIMATION_DURATION = 2.35f;

        const float POP_DURATION        = 0.5f;
        const float MOVE_MID_DURATION   = 0.25f;
        const float WAIT_MID_DURATION   = 0.25f;
        const float MOVE_SCORE_DURATION = 0.75f;
        const float FADE_OUT_DURATION   = 0.1f;

        public PointBalloon        opponent;
        public PointBalloon        player;
        public MeldRightPanel      rightPanel;
        public RectTransform       opponentDeadwood;
        public RectTransform       playerDeadwood;
        public Transform           canvasTransform;
        public AnimationCurve      popOut;
        public Color               passiveColor;
        public Color               playerColor;
        public Color               opponentColor;
        public AnimationCurve      easeInOut = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        CoroutineChain             chain;

        /// <summary>
        /// Points keeps the number and its text label in step, so pointsText must be assigned in
        /// the Inspector before Points is set.
        /// </summary>
        [System.Serializable]
        public class PointBalloon {
            public GameObject gameObject;
            public Image      baloon;
            [SerializeField]
            private TextMeshProUGUI pointsText;
            public BezierSpline path;

            private int _points;

            public int Points {
                get {
                    return _points;
                }
                set {
                    _points        = value;
                    pointsText.text = _points.ToString();
                }
            }
        }

        [Inject]
        public IAudioManager audioManager { get; set; }

        /// <summary>
        /// Reset and ConfigureBalloonPaths must run before the chain starts, because the fade, pop
        /// and move steps begin at the reset positions and the winner later follows the configured
        /// path. The new chain replaces the field, so SkipAnimations only reaches the latest one.
        /// </summary>
        public CoroutineChain GetBaloonAnimationChain(int opponentScore, int playerScore)
        {
            Reset();
            // This point is in canvas local space and also becomes control point 0 of both paths.
            var mergeLocation = new Vector3(-400, -50, -25.0f);
            ConfigureBalloonPaths(mergeLocation);

            opponent.Points = opponentScore;
            player.Points   = playerScore;

            chain = CoroutineChain.StartChain(StartCoroutine)
                .Add(() => {
                    audioManager.PlaySfx("Result points appear");
                })
                .Parallel(ViewUtil.FadeCoroutine(opponent.gameObject, 0f, 1f, 0.25f))
                .Parallel(ViewUtil.FadeCoroutine(player.gameObject, 0f, 1f, 0.25f))
                .Parallel(PopOut(opponent.gameObject))
                .Parallel(PopOut(player.gameObject))
                .Delay(1f)
                .Parallel(ViewUtil.ScaleCoroutine(opponent.gameObject, Vector3.one * 1.2f, 0.25f))
                .Parallel(ViewUtil.ScaleCoroutine(player.gameObject, Vector3.one * 1.2f, 0.25f))
                .Parallel(ViewUtil.MoveCoroutine(opponent.gameObject, mergeLocation, 0.25f, false, easeInOut))
                .Parallel(ViewUtil.MoveCoroutine(player.gameObject, mergeLocation, 0.25f, false, easeInOut))
                .Delay(0.25f);

            // The lower score wins and receives the difference. With opponent 5 and player 12, the
            // opponent wins with 7. A tie takes the else branch, so the player balloon flies with
            // 0.
            if (opponentScore < playerScore) {
                chain.Link(MoveBalloons(UserType.OPPONENT, playerScore - opponentScore));
            } else {
                chain.Link(MoveBalloons(UserType.PLAYER, opponentScore - playerScore));
            }

            return chain;
        }

        /// <summary>
        /// Only the end control points 0 and 3 are set, so points 1 and 2 keep their existing
        /// shape. Each label's world position is converted into canvas space and shifted by -25 on
        /// z.
        /// </summary>
        public void ConfigureBalloonPaths(Vector3 mergeLocation)
        {
            var balloonOffset = new Vector3(0.0f, 0.0f, -25.0f);
            opponent.path.SetControlPoint(0, mergeLocation);
            player.path.SetControlPoint(0, mergeLocation);

            var opponentDestination = canvasTransform.InverseTransformPoint(rightPanel.opponentScore.transform.position);
            var playerDestination = canvasTransform.InverseTransformPoint(rightPanel.playerScore.transform.position);
            opponent.path.SetControlPoint(3, opponentDestination + balloonOffset);
            player.path.SetControlPoint(3, playerDestination + balloonOffset);
        }

        /// <summary>
        /// A one-balloon version of the opening steps. Its chain lives in a local variable that
        /// hides the field, so SkipAnimations' chain.Stop does not reach it.
        /// </summary>
        public CoroutineChain ShowBalloon(PointBalloon balloon, int score, Vector3 destination)
        {
            balloon.Points = score;
            var chain = CoroutineChain.StartChain(StartCoroutine)
                .Add(() => {
                    audioManager.PlaySfx("Result points appear");
                })
                .Parallel(ViewUtil.FadeCoroutine(balloon.gameObject, 0f, 1f, 0.25f))
                .Parallel(PopOut(balloon.gameObject))
                .Delay(1f)
                .Parallel(ViewUtil.ScaleCoroutine(balloon.gameObject, Vector3.one * 1.2f, 0.25f))
                .Parallel(ViewUtil.MoveCoroutine(balloon.gameObject, destination, 0.25f, false, easeInOut));

            return chain;
        }

        /// <summary>
        /// Both balloons shrink back to scale 1 while the loser fades out. Only after that does the
        /// winner take the difference and its user colour, fly along its path and fade. The score
        /// label is updated last.
        /// </summary>
        public CoroutineChain MoveBalloons(UserType winnerType, int scoreDelta) {
            PointBalloon winner, loser;
            if (winnerType == UserType.PLAYER) {
                winner = player;
                loser  = opponent;
            }
            else {
                winner = opponent;
                loser  = player;
            }

            return CoroutineChain.StartChain(StartCoroutine)
                .Parallel(ViewUtil.FadeCoroutine(loser.gameObject, 1f, 0f, 0.25f))
                .Parallel(ViewUtil.ScaleCoroutine(loser.gameObject, Vector3.one, 0.25f))
                .Add(ViewUtil.ScaleCoroutine(winner.gameObject, Vector3.one, 0.25f))
                .Add(() => audioManager.PlaySfx("Result points merge winner"))
                .Add(() => ConfigureBalloon(winnerType, scoreDelta))
                .Add(ViewUtil.PathCoroutine(winner.gameObject, winner.path, MOVE_SCORE_DURATION, easeInOut))
                .Add(ViewUtil.FadeCoroutine(winner.gameObject, 1f, 0f, FADE_OUT_DURATION))
                .Add(() => IncrementUserScore(winnerType));
        }

        /// <summary>
        /// The chain and this component's coroutines are stopped only if a chain has been built.
        /// Reset runs either way.
        /// </summary>
        public void SkipAnimations() {
            if (chain != null) {
                chain.Stop();
                StopAllCoroutines();
            }

            Reset();
        }

        /// <summary>
        /// Position is set from the deadwood rect before the -25 z shift, so repeated calls don't
        /// pile up the offset. Alpha 0 hides both balloons until the next fade-in.
        /// </summary>
        public void Reset() {
            opponent.gameObject.transform.position = opponentDeadwood.transform.position;
            player.gameObject.transform.position = playerDeadwood.transform.position;

            opponent.gameObject.GetComponent<RectTransform>().anchoredPosition3D -= new Vector3(0.0f, 0.0f, 25.0f);
            player.gameObject.GetComponent<RectTransform>().anchoredPosition3D -= new Vector3(0.0f, 0.0f, 25.0f);

            opponent.gameObject.GetComponent<Image>().color = passiveColor;
            player.gameObject.GetComponent<Image>().color = passiveColor;

            ViewUtil.Fade(opponent.gameObject, 0.0f);
            ViewUtil.Fade(player.gameObject, 0.0f);
        }

        void ConfigureBalloon(UserType user, int score) {
            var balloon = user == UserType.OPPONENT ? opponent : player;
            balloon.Points = score;
            balloon.gameObject.GetComponent<Image>().color = user == UserType.OPPONENT ? opponentColor : playerColor;
        }
        
        /// <summary>
        /// Adds Points, which ConfigureBalloon has set to the difference, to the number in the
        /// label; for example, 40 plus 7 shows 47. int.Parse throws if the label text is not an
        /// integer.
        /// </summary>
        void IncrementUserScore(UserType type) {
            if (type == UserType.OPPONENT) {
                var score = int.Parse(rightPanel.opponentScore.text);
                score += opponent.Points;

                rightPanel.opponentScore.text = score.ToString();
            } else {
                var score = int.Parse(rightPanel.playerScore.text);
                score += player.Points;

                rightPanel.playerScore.text = score.ToString();
            }
        }

        /// <summary>
        /// Over 0.5 s, scales the target by the popOut curve and slides it left of its start by
        /// 0.75 × t in world x, which is 0.375 at t = 0.5.
        /// </summary>
        private IEnumerator PopOut(GameObject target) {
            var initialPosition = target.transform.position;
            PeakCoroutine pop = (float t) => {
                var scale = popOut.Evaluate(t);
                var vector3 = new Vector3(scale, scale, scale);
                target.transform.localScale = vector3;

                var distance = Vector3.Lerp(Vector3.zero, new Vector3(MOVE_SCORE_DURATION, 0, 0), t);
                target.transform.position = initialPosition - distance;
            };

            yield return ViewUtil.BaseCoroutine(pop, POP_DURATION);
        }
    }
}
