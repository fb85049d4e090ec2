/*
 * Feeds an EnhancedScroller with one ChallengeCell per ChallengeUser, optionally preceded by a
 * single mock cell whose button challenges everyone listed. SetData must run before the scroller
 * asks for rows, since it assigns the data list and makes this object the scroller's delegate.
 * Uids already challenged are kept in sentChallengeList so reloaded rows keep their button
 * disabled. Every invitation goes out through inviteUserRequestSignal.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using TMPro;
using EnhancedUI.EnhancedScroller;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;
using UnityEngine.UI;
using System.Collections.Generic;
using net.fendenor.ginrummy.util;
using EnhancedUI;
using DG.Tweening;

namespace net.fendenor.ginrummy 
{
public class ChallengeTab : View, IEnhancedScrollerDelegate
{
    public enum TabType { Players, Friends }

    public EnhancedScroller scroller;
    public ChallengeCell challengeCellPrefab;
    public ChallengeMockCell challengeMockCellPrefab;
    public TabType tabType;
    public ChallengePanelController ChallengePanelController;

    [Inject]
    public PictureUtil pictureUtil { get; set; }

    [Inject]
    public InviteUserRequestSignal inviteUserRequestSignal { get; set; }

    private List<ChallengeUser> dataList;
    private List<long> sentChallengeList;
    private float cellWidth;
    private bool mockUser;

    /// <summary>
    /// When a ChallengeCell leaves view it is reset, which clears its avatar before reuse. The
    /// exact type check skips the mock cell.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        scroller.cellViewVisibilityChanged = delegate(EnhancedScrollerCellView cellView) 
        {
	        if (!cellView.active && cellView.GetType() == typeof(ChallengeCell)) 
            {
		        (cellView as ChallengeCell).Reset(pictureUtil);
	        }
        };
    }

    /// <summary>
    /// Each call starts a fresh sent list. An empty user list turns the mock cell off, so no lone
    /// challenge-all row appears. The reload is skipped while the scroller is inactive.
    /// </summary>
    public void SetData(List<ChallengeUser> invitableUsers, bool mockUser = false)
    {
        if(sentChallengeList == null)
        {
            sentChallengeList = new List<long>();
        }

        this.mockUser = mockUser;

        // Every row uses the prefab's width, which GetCellViewSize returns for any index.
        cellWidth = challengeCellPrefab.GetComponent<RectTransform>().rect.size.x;

        scroller.Delegate = this;
        sentChallengeList.Clear();
        dataList = null;
        dataList = invitableUsers;

        if(dataList != null && dataList.Count == 0)
        {
            this.mockUser = false;
        }

        if(scroller.gameObject.activeInHierarchy)
        {
            scroller.ReloadData();
        }
    }

    /// <summary>
    /// Finds the first user whose uid, as text, equals the response's userId, copies its online and
    /// in-table state, and reloads only when a match was found.
    /// </summary>
    public void UpdateData(FriendStatusChangeResponse friendStatusChangeResponse)
    {
        if(dataList == null)
        {
            return;
        }

        bool found = false;
        int c = dataList.Count;
        for(int i = 0; i < c; i++)
        {
            var challengeUser = dataList[i];
            if(friendStatusChangeResponse.userId.Equals(challengeUser.uid.ToString()))
            {
                challengeUser.isInTable = friendStatusChangeResponse.isInTable;
                challengeUser.online = friendStatusChangeResponse.online;
                found = true;
                break;
            }
        }

        if(found)
        {
            scroller.ReloadData();
        }
    }

    /// <summary>
    /// The mock cell adds one extra row: 5 users give 6 rows.
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        int totalCount = dataList.Count + (mockUser ? 1 : 0);
        return totalCount;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return cellWidth;
    }

    /// <summary>
    /// With the mock cell on, data index 0 is the mock cell and the rest shift down by one, so data
    /// index 3 shows dataList[2]. cellIndex is shifted too, so row striping starts from the first
    /// real user.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        if(mockUser)
        {
            var mockCellIndex = dataIndex;
            var regularCellIndex = dataIndex - 1;

            return mockCellIndex == 0 ? GetMockCellView(scroller) : GetRegularCellView(scroller, regularCellIndex, cellIndex - 1);
        }

        return GetRegularCellView(scroller, dataIndex, cellIndex);
    }

    EnhancedScrollerCellView GetRegularCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        ChallengeCell cellView = scroller.GetCellView(challengeCellPrefab) as ChallengeCell;
        
        var challengeUser = dataList[dataIndex];
        cellView.challengeCellDelegate = ChallengeButtonPressed;
        if(pictureUtil != null) 
        {
            pictureUtil.RequestUserIdProfilePicture(challengeUser.uid, cellView.avatar);
        }
        bool challengeSent = sentChallengeList.Contains(challengeUser.uid);
        cellView.SetData(challengeUser, cellIndex, challengeSent, tabType);

        return cellView;
    }

    EnhancedScrollerCellView GetMockCellView(EnhancedScroller scroller)
    {
        ChallengeMockCell cellView = scroller.GetCellView(challengeMockCellPrefab) as ChallengeMockCell;
        cellView.challengeMockCellDelegate = ChallengeAllButtonPressed;
        
        return cellView;
    }

    /// <summary>
    /// Recording the uid makes later reloads show this row's button as already used.
    /// </summary>
    void ChallengeButtonPressed(long uid)
    {
        sentChallengeList.Add(uid);

        inviteUserRequestSignal.Dispatch(uid.ToString());
    }

    /// <summary>
    /// Hides the panel if one is assigned, then invites each listed user not already challenged,
    /// marking each one so a repeat press sends no duplicate invites.
    /// </summary>
    void ChallengeAllButtonPressed()
    {
        if (ChallengePanelController)
        {
            ChallengePanelController.Hide(true);
        }

        foreach (ChallengeUser user in dataList)
        {
            if (sentChallengeList.Contains(user.uid))
            {
                continue;
            }

            sentChallengeList.Add(user.uid);
            inviteUserRequestSignal.Dispatch(user.uid.ToString());
        }
    }
}
}
