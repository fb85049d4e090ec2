/*
 * Shows the player and opponent scores, the bet and the jackpot in a fading panel, and explains
 * the jackpot in a popup when tapped. Start hides the panel at once and subscribes to the
 * start-game signal. Each game start then refreshes the texts, unless the local user is a
 * spectator. FadeIn and FadeOut tween the canvas group alpha, and OnDestroy removes the
 * subscription.
 */
using DG.Tweening;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace net.fendenor.ginrummy
{
public class TableInfoView : View, IPointerClickHandler
{
	[SerializeField]
	private TextMeshProUGUI opponentScore;

	[SerializeField]
	private TextMeshProUGUI bet;

	[SerializeField]
	private TextMeshProUGUI jackpot;

	[SerializeField]
	private TextMeshProUGUI playerScore;

	[SerializeField]
	private CanvasGroup canvasGroup;

	/// <summary>
	/// In these formats {0} is the score and {1} follows a slash, drawn smaller and tinted; the
	/// player version also raises the slash part by 0.9em.
	/// </summary>
	private const string opponentScoreFormat = "{0} <#FFB4D8FF><size=0.7>/{1}</color></size>";

	private const string playerScoreFormat = "{0} <#FFB4D8FF><size=0.7><voffset=0.9em>/{1}</color></size></voffset>";

	[Inject]
	public StartGameSignal startGameSignal { get; set; }

	[Inject]
	public GameModel gameModel { get; set; }

	[Inject]
	public UserModel userModel { get; set; }

	[Inject]
	public IPopupManager popupManager { get; set; }

	protected override void Start()
	{
		startGameSignal.AddListener(OnStartGame);
		// A zero duration hides the panel immediately instead of fading it.
		FadeOut(0f);
	}

	protected override void OnDestroy()
	{
		startGameSignal.RemoveListener(OnStartGame);
	}

	public void OnStartGame(StartGameResponse response)
	{
		if (!userModel.user.IsSpectator)
		{
			UpdateTableInfo();
		}
	}

	public void UpdateTableInfo()
	{
		SetScore(playerScore, gameModel.Player, "{0} <#FFB4D8FF><size=0.7><voffset=0.9em>/{1}</color></size></voffset>");
		SetScore(opponentScore, gameModel.Opponent, "{0} <#FFB4D8FF><size=0.7>/{1}</color></size>");
		bet.text = TextUtil.GetFormattedChipString(gameModel.TableInfo.bet, ",", false, true, true, false);
		// The jackpot shows the model's safeChips, cast to long for the chip formatter.
		jackpot.text = TextUtil.GetFormattedChipString((long)gameModel.safeChips, ",", false, true, true, false);
	}

	public void FadeIn(float duration = 0.5f)
	{
		DOTweenModuleUI.DOFade(canvasGroup, 1f, duration);
	}

	public void FadeOut(float duration = 0.5f)
	{
		DOTweenModuleUI.DOFade(canvasGroup, 0f, duration);
	}

	private void SetScore(TextMeshProUGUI score, User user, string scoreFormat)
	{
		// A null user prints 0. {1} receives the value Table.GetGameType returns for the table's
		// game type, shown after the slash.
		uint scoreValue = ((user == null) ? 0u : user.score);
		score.SetText(scoreFormat, scoreValue, (float)Table.GetGameType(gameModel.TableInfo.gameType));
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// The popup opens only while the top scene is a game scene.
		if (GinCamera.GetTopScene().IsGame())
		{
			InfoPopup infoPopup = popupManager.GetInfoPopup();
			infoPopup.headerText.text = "JACKPOT";
			infoPopup.infoText.text = "<size=30>If the game is completed with the winner having won every round(s), the winner hits JACKPOT.\n\nJackpot rolls over with every new game until the winner failed to having won every round(s).</size>";
			infoPopup.SetButtonText("GOOD LUCK");
			infoPopup.Present();
		}
	}
}
}
