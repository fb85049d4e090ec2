/*
 * Shows a chat panel that slides down to open and up to close. It offers two scrollable rows of
 * emote cells, one of animated emotes and one of sprite emotes, and each row is ordered by how
 * often the user has picked each emote. Cells are built once on the first Open. Every Open then
 * reads the pick counts from PlayerPrefs, sorts the ids and moves the cells into that order. A
 * pressed cell calls EmoticonPressed, which checks chips, sends an emoticon or chat signal, adds
 * one to that emote's PlayerPrefs count and closes the panel. slideCoroutine is non-null only
 * while a slide runs, and Open and Close ignore calls during that time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;

public class ChatPanelView : View, ITopSlider, IBackButtonHandler
{
    [UnityEngine.SerializeField] Sprite[] normalEmotes;
    [UnityEngine.SerializeField] GameObject[] animatedEmotes;
    [UnityEngine.SerializeField] GameObject cellPrefab;
    [UnityEngine.SerializeField] ScrollRect animatedScroller;
    [UnityEngine.SerializeField] ScrollRect normalScroller;
    [UnityEngine.SerializeField] GameObject animatedGroup;
    [UnityEngine.SerializeField] GameObject normalGroup;
    [UnityEngine.SerializeField] InfoBubble chatInfoBubble;
    [UnityEngine.SerializeField] BackButtonHandler backButtonHandler;

    [Inject]
    public SettingsModel settingsModel { get; set; }

    [Inject]
    public ChatRequestSignal chatRequestSignal { get; set; }

    [Inject]
    public EmoticonRequestSignal emoticonRequestSignal { get; set; }

    [Inject]
    public TopSliderOpeningSignal TopSliderOpeningSignal { get; set; }

    [Inject]
    public UserModel userModel { get; set; }

    /// <summary>
    /// Maps a sprite emote index to the chat text sent when it is pressed. Keys must match the
    /// order of normalEmotes. An id with no entry sends nothing, but its pick count still goes up.
    /// </summary>
    public static readonly Map<int, string> NormalTable = new Map<int, string>
    {
        {0,  ":p"},
        {1,  ":D"},
        {2,  ":)"},

        {3,  "(h)"},
        {4,  "^o)"},
        {5,  ":("},

        {6,  ":|"},
        {7,  ":^)"},
        {8,  ";("},

        {9,  ":s"},
        {10, "o)"},
        {11, "(x)"},

        {12, "8("},
        {13, ":@"},
        {14, "(w)"},

        {15, ":?"},
        {16, ":$"},
        {17, ":#"},

        {18, "(|)"},
        {19, "(z)"}
    };

    /// <summary>
    /// Each emote's count is stored under one of these prefixes followed by its index.
    /// IncreaseEmojiFreaquency and SetSortedEmojiLists must build the same key for the counts to
    /// line up.
    /// </summary>
    private static readonly string freaquencyAnimatedPlayerPrefsKeyPrefix = "freaquencyAnimatedPlayerPrefsKeyPrefix-";
    private static readonly string freaquencyNormalPlayerPrefsKeyPrefix = "freaquencyNormalPlayerPrefsKeyPrefix-";

    /// <summary>
    /// Both the horizontal step between cells and the width each cell adds to the scroll content.
    /// </summary>
    private const float CELL_WIDTH = 140f;
    /// <summary>
    /// Closed position is this far up on y; open is at zero.
    /// </summary>
    private const float VIEW_HEIGHT = 267f;

    /// <summary>
    /// Indexed by emote id because cells are added in array order; the sort methods rely on this.
    /// </summary>
    readonly List<EmoticonCell> normalCells = new List<EmoticonCell>();
    readonly List<EmoticonCell> animatedCells = new List<EmoticonCell>();
    IEnumerator slideCoroutine;
    bool isOpen;

    List<int> freaquencyAnimatedList;
    List<int> freaquencyNormalList;

    bool didInitialize;

    /// <summary>
    /// Open activates the game object, so when the panel was inactive this runs and shows the
    /// animated row first.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        animatedGroup.SetActive(true);
        normalGroup.SetActive(false);
    }

    public void OpenChatPanelView()
    {
        // With chat turned off, only the info bubble appears, and it is not restarted while
        // already visible.
        if (!settingsModel.ChatOn)
        {
            if (!chatInfoBubble.gameObject.activeSelf)
            {
                chatInfoBubble.gameObject.SetActive(true);
                chatInfoBubble.StartShowInfoCoroutine(1f);
            }

            return;
        }

        // isOpen becomes true only when the opening slide ends. A tap during opening calls Open,
        // which then returns because a slide is still running.
        if (isOpen)
            Close();
        else
            Open();
    }

    public void SwitchPanel()
    {
        if (animatedGroup.activeInHierarchy)
        {
            animatedGroup.SetActive(false);
            normalGroup.SetActive(true);
        }
        else
        {
            animatedGroup.SetActive(true);
            normalGroup.SetActive(false);
        }
    }

    public void Open()
    {
        // Ignores the call while any slide is running, including a close.
        if (slideCoroutine != null)
            return;

        if (!didInitialize)
        {
            InitializeAnimatedEmotes();
            InitializeNormalEmotes();
            didInitialize = true;
        }

        // Counts are read again on each open so that picks from the last session take effect. The
        // lists must be built before the sort methods index into them.
        SetSortedEmojiLists();
        SortAnimatedEmotes();
        SortNormalEmotes();

        gameObject.SetActive(true);
        backButtonHandler.Register(this);
        slideCoroutine = OpenCoroutine();
        StartCoroutine(slideCoroutine);

        TopSliderOpeningSignal.Dispatch(this);
    }

    public void Close()
    {
        // A Close that arrives during the opening slide is dropped, and the panel still ends up
        // open.
        if (slideCoroutine != null)
            return;

        backButtonHandler.Unregister(this);
        slideCoroutine = CloseCoroutine();
        StartCoroutine(slideCoroutine);
    }

    public bool isSliderOpen()
    {
        return isOpen;
    }

    public GameObject GetAnimatedPrefab(int id)
    {
        // The id comes from the cell or the caller; an id outside the array throws.
        return this.animatedEmotes[id];
    }

    public Sprite GetNormalSprite(int id)
    {
        return this.normalEmotes[id];
    }

    private void InitializeAnimatedEmotes()
    {
        // Sets the content width to fit every cell, for example 5 emotes give 5 × 140 = 700.
        this.animatedScroller.content.sizeDelta = new Vector2(this.animatedEmotes.Length * CELL_WIDTH, 0f);

        for (int i = 0; i < this.animatedEmotes.Length; ++i)
        {
            var cell = Instantiate(this.cellPrefab);
            var cellLogic = cell.GetComponent<EmoticonCell>();

            // Every animated cell gets the same price; EmoticonPressed compares it with the user's
            // chips.
            const int price = 1000;
            cellLogic.InitializeAnimatedCell(i, this.animatedEmotes[i], price, EmoticonPressed);

            cellLogic.transform.SetParent(this.animatedScroller.content.transform, false);
            cellLogic.transform.localPosition = new Vector3(i * CELL_WIDTH, 0f, 0f);

            this.animatedCells.Add(cellLogic);
        }
    }

    /// <summary>
    /// Puts the cell of the i-th most-picked id at slot i. For example, counts {0:2, 1:5, 2:0} give
    /// the list [1,0,2], so cell 1 moves to x=0, cell 0 to x=140 and cell 2 to x=280.
    /// </summary>
    private void SortAnimatedEmotes()
    {
        for (int i = 0; i < this.animatedEmotes.Length; ++i)
        {
            var id = this.freaquencyAnimatedList[i];
            var cell = this.animatedCells[id];
            cell.transform.localPosition = new Vector3(i * CELL_WIDTH, 0f, 0f);
        }
    }

    private void InitializeNormalEmotes()
    {
        this.normalScroller.content.sizeDelta = new Vector2(this.normalEmotes.Length * CELL_WIDTH, 0f);

        for (int i = 0; i < this.normalEmotes.Length; ++i)
        {
            var cell = Instantiate(this.cellPrefab);
            var cellLogic = cell.GetComponent<EmoticonCell>();

            cellLogic.InitializeNormalCell(i, this.normalEmotes[i], EmoticonPressed);

            cellLogic.transform.SetParent(this.normalScroller.content.transform, false);
            cellLogic.transform.localPosition = new Vector3(i * CELL_WIDTH, 0f, 0f);

            this.normalCells.Add(cellLogic);
        }
    }

    private void SortNormalEmotes()
    {
        for (int i = 0; i < this.normalEmotes.Length; ++i)
        {
            var id = this.freaquencyNormalList[i];
            var cell = this.normalCells[id];
            cell.transform.localPosition = new Vector3(i * CELL_WIDTH, 0f, 0f);
        }
    }

    public void EmoticonPressed(EmoticonCell.CellType type, int id, int price)
    {
        // The chip check is skipped when there is no user. Sprite cells carry a price of 0. When
        // chips are short, nothing is sent and the count does not change.
        if (userModel.user != null && price > userModel.user.chips)
        {
            BuyCoinsWidget.PresentBuyCoinsWidget ("Emoticon", false);
            Close ();
            return;
        }

        switch (type)
        {
            case EmoticonCell.CellType.ANIMATED:
                this.emoticonRequestSignal.Dispatch(id);
                break;
            case EmoticonCell.CellType.NORMAL:
                string message;
                if (NormalTable.TryGetSecondValue(id, out message))
                    this.chatRequestSignal.Dispatch(message);
                break;
        }
        this.IncreaseEmojiFreaquency(type, id);
        Close();
    }

    private IEnumerator OpenCoroutine()
    {
        var rectTransform = gameObject.GetComponent<RectTransform>();
        var origin = rectTransform.anchoredPosition;
        var target = Vector2.zero;

        // Starts both rows scrolled back to their first cell, which is the most-picked one.
        animatedScroller.horizontalNormalizedPosition = 0f;
        normalScroller.horizontalNormalizedPosition = 0f;

        var slide = new PeakCoroutine(t => rectTransform.anchoredPosition = Vector2.Lerp(origin, target, t));
        yield return ViewUtil.BaseCoroutine(slide, 0.3f);
        // Snaps to the exact target after the lerp and clears slideCoroutine, so the next Open or
        // Close is accepted.
        rectTransform.anchoredPosition = target;
        slideCoroutine = null;
        isOpen = true;
    }

    private IEnumerator CloseCoroutine()
    {
        var rectTransform = gameObject.GetComponent<RectTransform>();
        var origin = rectTransform.anchoredPosition;
        var target = new Vector2(0f, VIEW_HEIGHT);

        var slide = new PeakCoroutine(t => rectTransform.anchoredPosition = Vector2.Lerp(origin, target, t));
        yield return ViewUtil.BaseCoroutine(slide, 0.3f);
        rectTransform.anchoredPosition = target;
        slideCoroutine = null;
        isOpen = false;
        // Deactivates the panel only after it has slid fully out of view.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends any running slide at once and jumps straight to the closed state without animating.
    /// </summary>
    public void CloseImmediate()
    {
        if (slideCoroutine != null)
        {
            StopCoroutine(slideCoroutine);
            slideCoroutine = null;
        }

        if (this.chatInfoBubble.gameObject.activeSelf)
            this.chatInfoBubble.gameObject.SetActive(false);

        var rectTransform = gameObject.GetComponent<RectTransform>();
        var target = new Vector2(0f, VIEW_HEIGHT);
        rectTransform.anchoredPosition = target;
        isOpen = false;
        gameObject.SetActive(false);
    }

    public void HandleBackButton()
    {
        if (isOpen)
            Close();
    }
    
    private void IncreaseEmojiFreaquency(EmoticonCell.CellType type, int id)
    {
        // Builds the key, for example animated id 3 gives the prefix followed by "3". The count
        // starts from 0 when the key is missing.
        string playerPrefsKey = string.Empty;
        switch (type)
        {
            case EmoticonCell.CellType.ANIMATED:
                playerPrefsKey = freaquencyAnimatedPlayerPrefsKeyPrefix + id;
                break;
            case EmoticonCell.CellType.NORMAL:
                playerPrefsKey = freaquencyNormalPlayerPrefsKeyPrefix + id;
                break;
        }

        var currentFreaquency = PlayerPrefs.GetInt(playerPrefsKey, 0);
        currentFreaquency++;
        PlayerPrefs.SetInt(playerPrefsKey, currentFreaquency);
    }

    private void SetSortedEmojiLists()
    {
        var sortedDictAnimated = new Dictionary<int, int>();
        for (int i = 0; i < this.animatedEmotes.Length; i++)
        {
            int freaquency = PlayerPrefs.GetInt(freaquencyAnimatedPlayerPrefsKeyPrefix + i, 0);
            sortedDictAnimated.Add(i, freaquency);
        }
        // Sorts ids by pick count, highest first; the result has one entry per emote index.
        var myLists = from entry in sortedDictAnimated orderby entry.Value descending select entry.Key;
        this.freaquencyAnimatedList = myLists.ToList();

        var sortedDictNormal = new Dictionary<int, int>();
        for (int i = 0; i < this.normalEmotes.Length; i++)
        {
            int freaquency = PlayerPrefs.GetInt(freaquencyNormalPlayerPrefsKeyPrefix + i, 0);
            sortedDictNormal.Add(i, freaquency);
        }
        var myListsNormal = from entry in sortedDictNormal orderby entry.Value descending select entry.Key;
        this.freaquencyNormalList = myListsNormal.ToList();

    }
}
