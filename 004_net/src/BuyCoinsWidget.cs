/*
 * Runs a shop panel that slides in from a hidden position above the screen to list coin and gem
 * products, and starts and tracks one purchase at a time. A static entry point finds the scene
 * instance by tag and caches it. Enabling the object fills the product cells, and they are filled
 * again on each inventory result signal. Open and Close each start a slide coroutine and refuse to
 * start while another is running, so isOpen only changes when a slide finishes. A purchase
 * subscribes to the failure and verified signals and locks every cell and extra button; whichever
 * signal arrives first unsubscribes both, unlocks the view and closes it.
 */
#pragma warning disable 108,114

using System.Collections;
using System.Collections.Generic;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.util;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using BillingUnityLibraries.helpers;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.campaign;
using TMPro;
using Wellezo.GinRummyPlus.Analytics;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.build;
using Facebook.Unity;
using DG.Tweening;

public class BuyCoinsWidget : View, ITopSlider, IBackButtonHandler
{
    /// <summary>
    /// Anchored y offset of the hidden position. CloseCoroutine and CloseImmediate both move the
    /// panel to (0, VIEW_HEIGHT), while the open position is (0, 0).
    /// </summary>
    private const float VIEW_HEIGHT = 267f;
    
    [Inject]
    public ProductModel productModel { get; set; }
    [Inject]
    public net.fendenor.gaminglib.logger.IPeakLogger logger { get; set; }
    [Inject]
    public QueryInventoryResultSignal QueryInventoryResultSignal { get; set; }
    [Inject]
    public net.fendenor.ginrummy.UserModel UserModel { get; set; }
    [Inject]
    public StartPurchaseProductSignal startPurchaseProductSignal { get; set; }
    [Inject]
    public net.fendenor.ginrummy.LoadingWidgetController loadingWidgetController { get; set; }
    [Inject]
    public CampaignModel CampaignModel { get; set; }
    [Inject]
    public IAudioManager audioManager { get; set; }
    [Inject]
    public TopSliderOpeningSignal TopSliderOpeningSignal { get; set; }
    [Inject]
    public BuyCoinsWidgetManuallyClosedSignal BuyCoinsWidgetManuallyClosedSignal { get; set; }
    [Inject]
    public PurchaseFailedSignal PurchaseFailedSignal { get; set; }
    [Inject]
    public PurchaseVerifiedSignal PurchaseVerifiedSignal { get; set; }
    [Inject]
    public PurchaseAnalytics PurchaseAnalytics { get; set; }
    [Inject]
    public GameModel GameModel { get; set; }
    [Inject]
    public CloseBuyCoinsWidgetSignal CloseBuyCoinsWidgetSignal { get; set; }

    [SerializeField]
    private ScrollRect coinsScroller;
    
    [SerializeField]
    private ScrollRect gemsScroller;
    
    [SerializeField]
    private GameObject coinsGroup;
    
    [SerializeField]
    private GameObject gemsGroup;
    
    [SerializeField]
    private BackButtonHandler backButtonHandler;
    
    [SerializeField]
    private CanvasGroup canvasGroup;
    
    [SerializeField]
    private TextMeshProUGUI currentGemLabel;
    
    [SerializeField]
    private GameObject currentGemGo;
    
    private readonly string BuyButtonPressSound = "Buy coins button";
    /// <summary>
    /// Non-null while a slide is running. Open and Close(bool) return early while it is set, and
    /// each slide coroutine clears it on its last step, so it acts as a lock against overlapping
    /// slides.
    /// </summary>
    private IEnumerator slideCoroutine;
    /// <summary>
    /// Set only when a slide finishes, so during an opening slide it is still false and
    /// HandleBackButton and OpenBuyCoinsWidget treat the panel as closed.
    /// </summary>
    private bool isOpen;
    /// <summary>
    /// True from DeactivateCellsAndShowLoadingWidget until ActivateCellsAndHideLoadingWidget;
    /// OnCloseButtonPressed reads it to decide whether the close counts as manual.
    /// </summary>
    private bool isPurchaseProcessActive;
    private string trigger;
    /// <summary>
    /// Cell whose purchase is in progress; the loading widget is attached to this cell's game
    /// object and later removed from it.
    /// </summary>
    private BuyCoinsWidgetCell purchaseCell;
    /// <summary>
    /// Filled on the first successful lookup in PresentBuyCoinsWidget, so later calls reuse it
    /// without searching the scene again.
    /// </summary>
    static BuyCoinsWidget buyCoinsWidget;

    /// <summary>
    /// Static entry for callers without a reference to the widget: it finds the instance by the
    /// "BuyCoinsWidget" tag, caches it and opens it. If no tagged object with this component
    /// exists, it does nothing and tries the lookup again on the next call.
    /// </summary>
    public static void PresentBuyCoinsWidget(string trigger, bool didOpenForBuyGem = false)
    {
        if (buyCoinsWidget == null)
        {
            // FindWithTag returns null when no active object has the tag, so GetComponent is only
            // called on a found object and the null check below handles the rest.
            GameObject widgetObject = GameObject.FindWithTag("BuyCoinsWidget");
            buyCoinsWidget = widgetObject != null ? widgetObject.GetComponent<BuyCoinsWidget>() : null;

            if (buyCoinsWidget == null)
            {
                return;
            }
        }
        
        buyCoinsWidget.Open(trigger, didOpenForBuyGem);
    }

    [Header("Buy Coins Items")]
    [SerializeField]
    List<BuyCoinsWidgetCell> coinCells;

    [Header("Buy Gems Items")]
    [SerializeField]
    List<BuyCoinsWidgetCell> gemCells;

    [Header("Disable Buttons")]
    [SerializeField]
    List<UnityEngine.UI.Button> disableButtons;

    /// <summary>
    /// Each enable starts on the coins panel and fills both cell lists, then subscribes to
    /// inventory results so the cells update when product data arrives. OnDisable removes the same
    /// two listeners.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        coinsGroup.SetActive(true);
        gemsGroup.SetActive(false);

        RefreshProducts();

        QueryInventoryResultSignal.AddListener(RefreshProducts);
        CloseBuyCoinsWidgetSignal.AddListener(OnCloseSignal);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        QueryInventoryResultSignal.RemoveListener(RefreshProducts);
        CloseBuyCoinsWidgetSignal.RemoveListener(OnCloseSignal);
    }

    public void RefreshProducts()
    {
        SetCoinItems();
        SetGemItems();
    }

    /// <summary>
    /// Toggle: closes if fully open. Otherwise it opens on the coins panel and records a "table"
    /// purchase context with the current table's bet, or a bet of 0 when there is no table info.
    /// </summary>
    public void OpenBuyCoinsWidget()
    {
        if (isOpen) 
        {
            Close();
        }
        else 
        {
            Open();
            int tableBet = GameModel.TableInfo != null ? (int)GameModel.TableInfo.bet : 0;
            UserModel.purchaseModel = new PurchaseModel("table", PurchaseAnalytics.GetRoomAndBet(tableBet), "shop");
        }
    }

    /// <summary>
    /// Decides by coinsGroup.activeInHierarchy, which is also false when the widget itself is
    /// inactive, so in that case it switches to the coins panel.
    /// </summary>
    public void SwitchPanel()
    {
        if (coinsGroup.activeInHierarchy) 
        {
            SwitchToGemsPanel();
        }
        else 
        {
            SwitchToCoinsPanel();
        }
    }

    /// <summary>
    /// Each panel switch fills that panel's cells again so they show the current product list.
    /// </summary>
    void SwitchToCoinsPanel() 
    {
        coinsGroup.SetActive(true);
        gemsGroup.SetActive(false);
        SetCoinItems();
    }

    void SwitchToGemsPanel() 
    {
        coinsGroup.SetActive(false);
        gemsGroup.SetActive(true);
        SetGemItems();
    }

    /// <summary>
    /// Ignored while a slide runs. The canvas is made visible and interactive before the slide
    /// starts so the panel is seen while it moves in; TopSliderOpeningSignal is then dispatched
    /// with this slider.
    /// </summary>
    public void Open(string trigger = null, bool forGem = false)
    {
        if (slideCoroutine != null) 
        {
            return;
        }

        this.trigger = trigger;

        if (forGem) 
        {
            SwitchToGemsPanel();
        }
        else 
        {
            SwitchToCoinsPanel();
        }

        backButtonHandler.Register(this);
        slideCoroutine = OpenCoroutine();
        EnableCanvas();
        StartCoroutine(slideCoroutine);
        TopSliderOpeningSignal.Dispatch(this);
    }

    /// <summary>
    /// In the Unity editor, closing during a purchase first runs the verified path, which unlocks
    /// the cells and starts the close slide, so the Close call after it returns early. Otherwise a
    /// close during an active purchase is passed as non-manual.
    /// </summary>
    public void OnCloseButtonPressed()
    {
        if (BuildInfo.isUnityEditor() && isPurchaseProcessActive) 
        {
            OnPurchaseVerify();
        }

        Close(!isPurchaseProcessActive);
    }

    public void Close()
    {
        Close(true);
    }

    /// <summary>
    /// Ignored while any slide runs, including an opening slide, so a close requested mid-open is
    /// dropped. Only a manual close dispatches BuyCoinsWidgetManuallyClosedSignal. The canvas is
    /// hidden at the end of CloseCoroutine, not here.
    /// </summary>
    public void Close(bool manualClose)
    {
        if (slideCoroutine != null) 
        {
            return;
        }

        if (manualClose) 
        {
            BuyCoinsWidgetManuallyClosedSignal.Dispatch();
        }

        backButtonHandler.Unregister(this);
        slideCoroutine = CloseCoroutine();
        StartCoroutine(slideCoroutine);
    }

    /// <summary>
    /// A null product does nothing. The result listeners are added before the purchase signal is
    /// dispatched, so a result raised during that dispatch still reaches them. purchaseCell is
    /// stored before the lock step because the loading widget attaches to it.
    /// </summary>
    public void StartPurchaseForProduct(ProxyProduct product, BuyCoinsWidgetCell purchaseCell)
    {
        if (product == null) 
        {
            return;
        }

        PurchaseFailedSignal.AddListener(OnPurchaseFail);
        PurchaseVerifiedSignal.AddListener(OnPurchaseVerify);

        this.purchaseCell = purchaseCell;
        DeactivateCellsAndShowLoadingWidget();
        audioManager.PlaySfx(BuyButtonPressSound, true);
        var payLoad = new DeveloperPayload
        {
            userId = UserModel.UserId,
            productId = product.Identifier,
            campaignName = CampaignModel.GetCurrentCampaignName()
        };
        startPurchaseProductSignal.Dispatch(payLoad);

        // When the bought product is the first double-coins product, the purchase context is
        // replaced with a lobby offer context.
        var p = productModel.GetDoubleCoinsProducts;

        if (p != null && p.Length > 0 && p[0].Identifier.Equals(product.Identifier))
        {
            UserModel.purchaseModel = new PurchaseModel("lobby", "offer", "shop");
        }
    }

    /// <summary>
    /// Removes both listeners so that only the first result of a purchase is handled, then closes
    /// as a manual close.
    /// </summary>
    void OnPurchaseFail(ErrorCode code) 
    {
        ActivateCellsAndHideLoadingWidget();
        PurchaseFailedSignal.RemoveListener(OnPurchaseFail);
        PurchaseVerifiedSignal.RemoveListener(OnPurchaseVerify);

        Close();
    }

    /// <summary>
    /// Same cleanup as OnPurchaseFail, but the close is reported as non-manual.
    /// </summary>
    void OnPurchaseVerify()
    {
        ActivateCellsAndHideLoadingWidget();

        PurchaseFailedSignal.RemoveListener(OnPurchaseFail);
        PurchaseVerifiedSignal.RemoveListener(OnPurchaseVerify);

        Close(false);
    }

    /// <summary>
    /// Undoes DeactivateCellsAndShowLoadingWidget step by step. It uses purchaseCell, so it relies
    /// on a purchase having been started first.
    /// </summary>
    void ActivateCellsAndHideLoadingWidget()
    {
        foreach (var coinCell in coinCells) 
        {
            coinCell.EnableButtonInteractable();
        }

        foreach (var gemCell in gemCells) 
        {
            gemCell.EnableButtonInteractable();
        }

        disableButtons.ForEach( 
            delegate(UnityEngine.UI.Button b) 
            {
                b.interactable = true;
            }
        );

        LoadingWidget.Remove(purchaseCell.gameObject);
        coinsScroller.enabled = true;
        gemsScroller.enabled = true;
        isPurchaseProcessActive = false;
    }

    /// <summary>
    /// Locks the view for a purchase: all coin and gem cells and the extra buttons stop taking
    /// input and both scrollers stop scrolling, so no second purchase can start until a result
    /// arrives.
    /// </summary>
    void DeactivateCellsAndShowLoadingWidget()
    {
        foreach (var coinCell in coinCells) 
        {
            coinCell.DisableButtonInteractable();
        }

        foreach (var gemCell in gemCells) 
        {
            gemCell.DisableButtonInteractable();
        }

        disableButtons.ForEach(
            delegate(Button b) 
            {
                b.interactable = false;
            }
        );

        // The loading widget is shown at 50 by 50 on the chosen cell, along with the cell's own
        // list of objects to disable while it shows.
        LoadingWidget.Add(purchaseCell.gameObject, new Vector2(50f, 50f), 0f, purchaseCell.DisableObjectsForLoadingWidget());
        coinsScroller.enabled = false;
        gemsScroller.enabled = false;
        isPurchaseProcessActive = true;
    }


//-------------------------
//Animation Coroutines
//-------------------------
    IEnumerator OpenCoroutine() 
    {
        // Before sliding, shows the gem shortfall when a lost win streak can be recovered. For
        // example, 50 gems needed and 20 owned displays 30.
        if (UserModel.HasWinStreakRecoverChance) 
        {
            currentGemGo.SetActive(true);
            var gemsToContinue = UserModel.winStreakShowRecoverResponse.gemsToContinue - UserModel.user.gems;
            currentGemLabel.text = $"YOU NEED {gemsToContinue} MORE GEMS TO BRING BACK YOUR WINNING STREAK.";
        }
        else 
        {
            currentGemGo.SetActive(false);
        }

        // Slides from wherever the panel currently is, so a panel left partway still ends exactly
        // at the target.
        RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
        Vector2 origin = rectTransform.anchoredPosition;
        Vector2 target = Vector2.zero;

        // Both scrollers return to their start, so each opening shows the first products.
        coinsScroller.horizontalNormalizedPosition = 0;
        gemsScroller.horizontalNormalizedPosition = 0;

        var slide = new PeakCoroutine(
            delegate(float t) 
            {
                rectTransform.anchoredPosition = Vector2.Lerp(origin, target, t);
            }
        );

        yield return ViewUtil.BaseCoroutine(slide, 0.3f);
        // The position is snapped to the exact target after the slide, and only then are the lock
        // cleared and isOpen set.
        rectTransform.anchoredPosition = target;
        slideCoroutine = null;
        isOpen = true;
    }

    IEnumerator CloseCoroutine() 
    {        
        RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
        Vector2 origin = rectTransform.anchoredPosition;
        // The hidden position is VIEW_HEIGHT above the open one. The canvas is disabled only after
        // the slide ends, so the panel stays visible while it moves out.
        Vector2 target = new Vector2(0f, VIEW_HEIGHT);

        var slide = new PeakCoroutine(
            delegate(float t) 
            {
                rectTransform.anchoredPosition = Vector2.Lerp(origin, target, t);
            }
        );

        yield return ViewUtil.BaseCoroutine(slide, 0.3f);
        rectTransform.anchoredPosition = target;
        slideCoroutine = null;
        isOpen = false;

        DisableCanvas();
    }

    void EnableCanvas()
    {
        if (canvasGroup == null) 
        {
            return;
        }

        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
    }

    void DisableCanvas()
    {
        if (canvasGroup == null) 
        {
            return;
        }

        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// Snaps straight to the hidden position, stopping any running slide and clearing the lock.
    /// Unlike Close, it leaves the canvas state, the back button registration and the signals
    /// untouched.
    /// </summary>
    public void CloseImmediate()
    {
        if (slideCoroutine != null)
        {
            StopCoroutine(slideCoroutine);
            slideCoroutine = null;
        }

        RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
        Vector2 y = new Vector2(0f, VIEW_HEIGHT);
        rectTransform.anchoredPosition = y;
        isOpen = false;
    }

    /// <summary>
    /// Acts only when the panel is fully open; during a slide it does nothing.
    /// </summary>
    public void HandleBackButton()
    {
        if (isOpen) 
        {
            Close();
        }
    }

    public bool isSliderOpen()
    {
        return isOpen;
    }

    /// <summary>
    /// Fills the cells in the order of SortedDefaultCoinProducts. With fewer products than cells,
    /// the spare cells repeat the last product (4 products and 6 cells: cells 4 and 5 show product
    /// 3). With more products than cells, the extra products are not shown. A null or empty list
    /// logs a warning and leaves the cells as they were.
    /// </summary>
    void SetCoinItems()
    {
        if (productModel.DefaultCoinProducts == null || productModel.DefaultCoinProducts.Count <= 0)
        {
            logger.W("No coin products available to populate in BuyCoinsView.");
            return;
        }

        ProxyProduct[] sortedCoinProducts = productModel.SortedDefaultCoinProducts;

        int cellsCount = coinCells.Count;
        int productsCount = sortedCoinProducts.Length;
        int iterationCount = Mathf.Min(productsCount, cellsCount);

        for (int i = 0; i < iterationCount; i++)
        {
            coinCells[i].Product = sortedCoinProducts[i];
            coinCells[i].Widget = this;
        }

        if (iterationCount < cellsCount)
        {
            ProxyProduct lastProduct = sortedCoinProducts[productsCount - 1];

            for (int i = iterationCount; i < cellsCount; i++)
            {
                coinCells[i].Product = lastProduct;
                coinCells[i].Widget = this;
            }
        }
    }

    /// <summary>
    /// Same filling rule as SetCoinItems, applied to gemCells and the sorted gem products.
    /// </summary>
    void SetGemItems()
    {
        if (productModel.DefaultGemProducts == null || productModel.DefaultGemProducts.Count <= 0)
        {
            logger.W("No gem products available to populate in BuyCoinsView.");
            return;
        }

        ProxyProduct[] sortedGemProducts = productModel.SortedDefaultGemProducts;

        int cellsCount = gemCells.Count;
        int productsCount = sortedGemProducts.Length;
        int iterationCount = Mathf.Min(productsCount, cellsCount);

        for (int i = 0; i < iterationCount; i++)
        {
            gemCells[i].Product = sortedGemProducts[i];
            gemCells[i].Widget = this;
        }

        if (iterationCount < cellsCount)
        {
            ProxyProduct lastProduct = sortedGemProducts[productsCount - 1];

            for (int i = iterationCount; i < cellsCount; i++)
            {
                gemCells[i].Product = lastProduct;
                gemCells[i].Widget = this;
            }
        }
    }

    /// <summary>
    /// Close requests from CloseBuyCoinsWidgetSignal are treated as non-manual, so they never
    /// dispatch BuyCoinsWidgetManuallyClosedSignal.
    /// </summary>
    void OnCloseSignal()
    {
        Close(false);
    }
}
