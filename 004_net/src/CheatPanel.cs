/*
 * Debug panel that opens and closes with the C key or a configured multi-finger tap. It can be
 * dragged around the screen, cycles the server type, wipes saved preferences, and dispatches game,
 * tournament and chest cheat requests through CheatRequestSignal. Awake caches whether this is a
 * production build, and Update returns early when it is, so neither toggle input works there. Each
 * public action repeats the production check itself because UI callbacks reach it without passing
 * through Update.
 */
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class CheatPanel : View, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [Inject]
	public net.fendenor.ginrummy.AppModel AppModel { get; set; }

	[Inject]
	public net.fendenor.ginrummy.SettingsModel SettingsModel { get; set; }

    [Inject]
    public CheatRequestSignal CheatRequestSignal { get; set; }

    [Inject]
    public INetworkService NetworkService { get; set; }

    [Inject]
    public IPopupManager PopupManager { get; set; }

    [SerializeField] private GameObject container;
    /// <summary>
    /// Number of simultaneous touches that toggles the panel; zero or below turns the touch toggle
    /// off.
    /// </summary>
    [SerializeField] private int toggleTouchCount;
    [SerializeField] private TextMeshProUGUI serverTypeText;
    [SerializeField] private TextMeshProUGUI tournamentText;

    /// <summary>
    /// Pointer-to-panel offset recorded at drag start, so the panel keeps the point where it was
    /// grabbed instead of jumping its centre to the pointer.
    /// </summary>
    private Vector2 dragOffset;
    private bool isProduction;

    protected override void Awake()
    {
        // base.Awake runs before the injected AppModel is read for the server label.
        base.Awake();
        serverTypeText.text = AppModel.Server.ToString();
		isProduction = BuildInfo.isProductionBuild();
    }

    private void Update()
    {
        if (isProduction)
        {
			return;
        }

        if (Input.anyKeyDown && Input.GetKeyDown(KeyCode.C))
        {
            Toggle();
            return;
        }

        // With toggleTouchCount 3, the panel toggles in the frame where the third touch (index 2)
        // reports Ended while three touches are still counted.
        if (toggleTouchCount > 0 && Input.touchCount == toggleTouchCount)
        {
            Touch touchInfo = Input.GetTouch(toggleTouchCount - 1);
            if (touchInfo.phase == TouchPhase.Ended)
            {
                Toggle();
            }
        }
    }

    private void Toggle()
    {
        if (BuildInfo.isProductionBuild())
        {
            return;
        }

        // Flips the container from its current hierarchy state, so each call opens a closed panel
        // or closes an open one.
        container.gameObject.SetActive(!container.gameObject.activeInHierarchy);
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = eventData.position + dragOffset;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        var mousePos = new Vector2(transform.position.x, transform.position.y);
        // Example: a panel at (500, 300) with the pointer at (520, 310) gives an offset of (-20,
        // -10); dragging the pointer to (600, 400) then places the panel at (580, 390).
        dragOffset = mousePos - eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {

    }

    public void SwitchServerType()
    {
        if (BuildInfo.isProductionBuild())
        {
            return;
        }

        // Cycles TEST to PRODUCTION to DEVELOPMENT and back to TEST; any other value resets to
        // PRODUCTION.
        switch (AppModel.Server)
        {
            case AppModel.ServerType.TEST:
                AppModel.Server = AppModel.ServerType.PRODUCTION;
                break;
            case AppModel.ServerType.PRODUCTION:
                AppModel.Server = AppModel.ServerType.DEVELOPMENT;
                break;
            case AppModel.ServerType.DEVELOPMENT:
                AppModel.Server = AppModel.ServerType.TEST;
                break;
            default:
                AppModel.Server = AppModel.ServerType.PRODUCTION;
                break;
        }
        // Stores the new choice as the preferred server and refreshes the label first set in
        // Awake.
        AppModel.SetPreferredServerTypeKey(AppModel.Server);
        serverTypeText.text = AppModel.Server.ToString();
    }

    public void WinGamePressed()
    {
        if (BuildInfo.isProductionBuild())
        {
            return;
        }

        CheatRequestSignal.Dispatch(new CheatRequest() {winGame = true});
        // Only the win-game cheat closes the panel afterwards; the other cheat buttons leave it
        // open.
        Toggle();        
    }

    public void WinTournamentPressed()
    {
        if (BuildInfo.isProductionBuild())
        {
            return;
        }

        CheatRequestSignal.Dispatch(new CheatRequest() { winTournament = true});
    }

    public void LoseTournamentPressed()
    {
        if (BuildInfo.isProductionBuild())
        {
            return;
        }

	    CheatRequestSignal.Dispatch(new CheatRequest() { loseTournament = true });
    }

	public void AddChestsPressed()
	{
		if (BuildInfo.isProductionBuild())
		{
			return;
		}

		CheatRequestSignal.Dispatch(new CheatRequest() { addChests = true });
	}

	public void RefreshChestsPressed()
	{
		if (BuildInfo.isProductionBuild())
		{
			return;
		}

		CheatRequestSignal.Dispatch(new CheatRequest() { refreshChests = true });
	}

    private void QuitApplication()
    {
        Application.Quit();
    }

    public void ClearPlayerPrefs()
    {
        if (BuildInfo.isProductionBuild())
        {
           return;
        }
        PlayerPrefs.DeleteAll();
        // Save writes the emptied preferences out right away rather than waiting for the normal
        // flush.
        PlayerPrefs.Save();
    }
}
