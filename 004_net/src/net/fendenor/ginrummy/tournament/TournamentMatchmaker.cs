/*
 * Drives the tournament matchmaking screen. While an opponent is sought it shows a scrolling
 * stripe, sliding player and opponent panels, a Searching label and looping sounds; once one is
 * found it reveals the opponent and switches to the game scene. Show starts three coroutines on
 * the injected runner and keeps their enumerators in fields so that Hide can stop them.
 * SetOpponent sets the shared opponentFound flag, which the stripe and sound loops poll so they
 * can wind down, and starts the reveal. Server receiving is paused from SetOpponent until just
 * before the scene change.
 */
using System.Collections;
using System.Text;
using DG.Tweening;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentMatchmaker : View, IBackButtonHandler
    {

        [SerializeField]
        private RawImage playerImage = null;
        
        [SerializeField]
        private Transform slidingArea = null;
        
        [SerializeField]
        private RawImage opponentProfilePicture = null;
        
        [SerializeField]
        private GameObject vsImage = null;
        
        [SerializeField]
        private Transform player = null;
        
        [SerializeField]
        private Transform opponent = null;
        
        [SerializeField]
        private TextMeshProUGUI playerName = null;
        
        [SerializeField]
        private TextMeshProUGUI opponentName = null;
        
        [SerializeField] 
        private AnimationCurve profileMoveCurve = null;
        
        [SerializeField]
        private Crown playerCrown;
        
        [SerializeField]
        private Crown opponentCrown;
        
        /// <summary>
        /// White with zero alpha. Show sets both names to this colour so that their DOFade tweens
        /// can bring them up to full opacity.
        /// </summary>
        private readonly Color fadedWhite = new Color(1,1,1,0);
        
        /// <summary>
        /// Multiplied by Time.deltaTime at each Rolling step to get how far the stripe moves down.
        /// </summary>
        public float stripeMoveSpeed = default;
        
        /// <summary>
        /// Seconds that Rolling waits between position updates. It is read once, when a Rolling
        /// enumerator is created.
        /// </summary>
        public float stripeUpdateSpeed = default;
        
        /// <summary>
        /// Ease applied to the final 3-second glide of the stripe after rolling ends.
        /// </summary>
        public AnimationCurve slowingCurve = default;

        /// <summary>
        /// Number of further full stripe wraps that Rolling runs after an opponent is found, before
        /// the final glide. A value of 0 or less starts the glide at the next step.
        /// </summary>
        public int loopAfterFound = default;
        
        /// <summary>
        /// Set by SetOpponent and polled by Rolling, SearchingSoundLoop and HandleBackButton. No
        /// code in this class sets it back to false.
        /// </summary>
        [HideInInspector]
        public bool opponentFound = default;
        
        /// <summary>
        /// Hide nulls only searchingSoundLoop. A later Show therefore creates a new sound loop but
        /// passes the same stored rolling and text enumerators to the runner again.
        /// </summary>
        private IEnumerator rolling = default;
        private IEnumerator searchingTextAnimation = default;
        private IEnumerator searchingSoundLoop = default;
        
        [Inject]
        public PictureUtil PictureUtil { get; set; }
  
        [Inject]
        public UserModel UserModel { get; set; }
        
        [Inject]
        public TournamentPlayNowCancelRequestSignal TournamentPlayNowCancelRequestSignal { get; set; }
        
        [Inject]
        public INetworkService NetworkService { get; set; }
        
        [Inject]
        public ICoroutineRunner CoroutineRunner { get; set; }

        [Inject]
        public IAudioManager AudioManager { get; set; }
        
        /// <summary>
        /// Hides the screen right after injection and fills in the local player's picture, short
        /// name and crown once, because Show does not refresh them.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            gameObject.SetActive(false);
            PictureUtil.RequestUserIdProfilePicture(UserModel.user.uid, playerImage, false, false);
            playerName.text = UserModel.user.GetShortName();
            playerCrown.Show(UserModel.user, CrownSize.Default);
        }

        /// <summary>
        /// Shows the vs image 0.7 s after Show and shakes the main camera 0.45 s later. It is
        /// started on this view rather than on the runner, so deactivating the object in Hide ends
        /// it.
        /// </summary>
        IEnumerator ShowVsAnimation()
        {
            yield return new WaitForSeconds(0.7f);
            vsImage.SetActive(true);
            yield return new WaitForSeconds(0.45f);
            GinCamera.MainCamera.DOShakePosition(0.4f, 0.15f, 50, 90, true).SetEase(Ease.InQuart);
        }

        /// <summary>
        /// Activates the screen and starts the stripe, text and sound coroutines, reusing stored
        /// enumerators when they exist. Both panels slide from ±1175 to ±175 over one second, and
        /// the names fade in after 0.65 s.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            Roll();
            if (searchingTextAnimation == null)
            {
                searchingTextAnimation = SearchingTextAnimation();    
            }
            CoroutineRunner.startCoroutine(searchingTextAnimation);
            // Positions are reset before the tweens so that every Show slides from the same start
            // points, even if an earlier slide was cut short.
            player.localPosition=new Vector3(-1175f,0,0);
            opponent.localPosition=new Vector3(1175f,0,0);
            playerName.color = fadedWhite;
            opponentName.color = fadedWhite;
            player.DOLocalMoveX(-175, 1).SetEase((profileMoveCurve) );
            opponent.DOLocalMoveX(175, 1).SetEase(profileMoveCurve);
            playerName.DOFade(1,0.75f).SetDelay(0.65f).SetEase(Ease.InExpo);
            opponentName.DOFade(1,0.75f).SetDelay(0.65f).SetEase(Ease.InExpo);
            StartCoroutine(ShowVsAnimation());
            AudioManager.PlaySfx("Tournament Matchmaker Start");
            if (searchingSoundLoop == null)
            {
                searchingSoundLoop =  SearchingSoundLoop();
            }

            CoroutineRunner.startCoroutine(searchingSoundLoop);
        }

        
        /// <summary>
        /// After a 2 s delay it plays the loop sound every 2.011 s. Once it sees opponentFound it
        /// plays the finish sound once and ends. The flag is checked only between waits, so the
        /// finish sound can trail the match by up to about 2 s.
        /// </summary>
        IEnumerator SearchingSoundLoop()
        {
            yield return new WaitForSeconds(2f);
            while (true)
            {
                if (opponentFound)
                {
                    AudioManager.PlaySfx("Tournament Matchmaker Finish");
                    yield break;
                }
                AudioManager.PlaySfx("Tournament Matchmaker Loop");
                yield return new WaitForSeconds(2.011f);
            }
        }

        /// <summary>
        /// Completes the pending panel and name tweens before deactivating the screen, stops the
        /// three stored coroutines and stops all three matchmaker sounds.
        /// UpdateOpponentAndSwitchToGame also calls this after it requests the scene change.
        /// </summary>
        public void Hide()
        {
            player.DOComplete();
            opponent.DOComplete();
            playerName.DOComplete();
            opponentName.DOComplete();
            gameObject.SetActive(false);
            vsImage.SetActive(false);
            if (rolling != null)
            {
                CoroutineRunner.stopCoroutine(rolling);
            }

            if (searchingTextAnimation != null)
            {
                CoroutineRunner.stopCoroutine(searchingTextAnimation);
            }

            if (searchingSoundLoop != null)
            {
                CoroutineRunner.stopCoroutine(searchingSoundLoop);
                // Clearing the field makes the next Show build a fresh sound loop, so the 2 s
                // opening delay runs again.
                searchingSoundLoop = null;
            }
            
            AudioManager.StopSfx("Tournament Matchmaker Start");
            AudioManager.StopSfx("Tournament Matchmaker Loop");
            AudioManager.StopSfx("Tournament Matchmaker Finish");
        }

        /// <summary>
        /// Starts or resumes the stored stripe enumerator. It is created on first use, and later
        /// calls pass that same instance.
        /// </summary>
        public void Roll()
        {
            if (rolling == null)
            {
                rolling = Rolling();
            }
            CoroutineRunner.startCoroutine(rolling);
        }

        /// <summary>
        /// Cycles the opponent label every 0.5 s. Tracing index: 0 shows Searching, 1 shows one
        /// dot, 2 shows two dots and 3 shows three dots; the next append makes index 4, which
        /// resets the builder to plain Searching before the next display.
        /// </summary>
        IEnumerator SearchingTextAnimation()
        {
            var builder = new StringBuilder();
            var waitForNext = new WaitForSeconds(0.5f);
            // Left alignment and a fixed size of 37 keep the start of the label in place as dots
            // are added. UpdateOpponentAndSwitchToGame restores centred, auto-sized text.
            opponentName.alignment = TextAlignmentOptions.MidlineLeft;
            opponentName.enableAutoSizing = false;
            opponentName.fontSize = 37f;
            builder.Append("Searching");
            int index = 0;
            while (true)
            {
                opponentName.text = builder.ToString();
                yield return waitForNext;
                builder.Append(".");
                index++;
                if (index > 3)
                {
                    index = 0;
                    builder.Length = 0;
                    builder.Append("Searching");
                }
            }
        }
   
        /// <summary>
        /// Moves the stripe down from 0 and wraps it back to 0 each time it reaches -3800. Once
        /// opponentFound is set, each wrap uses up one of the loopAfterFound loops. When none
        /// remain, the stripe tweens to -3650 over 3 s and the loop ends. Example: with
        /// loopAfterFound at 1, the first wrap after the match drops the count to 0, and the next
        /// step starts the glide.
        /// </summary>
        IEnumerator Rolling()
        {
            float currentStripeY = 0f;

            int loopCount = loopAfterFound;
            
            slidingArea.localPosition = new Vector3(0, currentStripeY, 0);
            
            WaitForSeconds wait = new WaitForSeconds(stripeUpdateSpeed);
            
            while (true)
            {
                if (opponentFound && loopCount <= 0)
                {
                    slidingArea.DOLocalMoveY(-3650f, 3f).SetEase(slowingCurve);
                    yield break;
                }

                currentStripeY -= stripeMoveSpeed * Time.deltaTime;
              
                if (currentStripeY <= -3800)
                {
                    if (opponentFound)
                    {
                        loopCount--;
                    }
                    currentStripeY=0;
                }

                // Ends the loop when the stripe transform has been destroyed, before any write to
                // it.
                if (slidingArea == null)
                {
                    yield break;
                }

                slidingArea.localPosition = new Vector3(0, currentStripeY, 0);
                yield return wait;
            }
        }

        /// <summary>
        /// Pauses server receiving for the whole reveal, requests the opponent's picture, flags the
        /// match so the loops wind down, and starts the timed reveal that ends in the scene change.
        /// </summary>
        public void SetOpponent(User foundOpponent)
        {
            
            if(NetworkService != null)
                NetworkService.serverReceiveEnable = false;
            
            if (PictureUtil != null)
                PictureUtil.RequestUserIdProfilePicture(foundOpponent.uid, opponentProfilePicture, false, false);
            opponentFound = true;
            CoroutineRunner.startCoroutine(UpdateOpponentAndSwitchToGame(foundOpponent));
        }

        /// <summary>
        /// Timeline after SetOpponent: a 2 s wait; a 0.3 s fade-out of the name while the text loop
        /// is stopped; the name and style swap with a 0.3 s fade-in; a 3 s wait; the crown pops
        /// from zero scale to its saved scale over 0.35 s; a 3 s wait. Receiving is then
        /// re-enabled, the game scene is requested and the screen is hidden, about 8.3 s in total.
        /// </summary>
        IEnumerator UpdateOpponentAndSwitchToGame(User foundOpponent)
        {
            yield return new WaitForSeconds(2);
            opponentName.DOFade(0f, 0.3f);
            if (searchingTextAnimation != null)
            {
                // Stopped here so the text loop cannot overwrite the opponent's name, which is set
                // below.
                CoroutineRunner.stopCoroutine(searchingTextAnimation);
            }
            yield return new WaitForSeconds(0.3f);
            opponentName.fontSize = 41.25f;
            opponentName.alignment = TextAlignmentOptions.Midline;
            opponentName.enableAutoSizing = true;
            opponentName.text = foundOpponent.GetShortName();
            opponentName.DOFade(1f, 0.3f);
            yield return new WaitForSeconds(3);
            // The current scale is saved before it is zeroed, so the pop-in tween returns the
            // crown to its authored size.
            var crownTransform = opponentCrown.GetComponent<RectTransform>();
            var currentScale = crownTransform.localScale;
            crownTransform.localScale = GinRummyConstants.VECTOR_ZERO;
            opponentCrown.Show(foundOpponent, CrownSize.Default);
            crownTransform.DOScale(currentScale, 0.35f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(3);
            // Receiving resumes only here, after the full reveal and just before the scene change.
            if(NetworkService != null)
                NetworkService.serverReceiveEnable = true;
            TournamentSceneManager.ChangeSceneToGame();
            Hide();
        }

        /// <summary>
        /// A cancel request is sent only while the search is still running; after an opponent is
        /// found the back button does nothing.
        /// </summary>
        public void HandleBackButton()
        {
            if (!opponentFound)
            {
                TournamentPlayNowCancelRequestSignal.Dispatch();
            }
        }
    }
}
