/*
 * A list row with one button that calls challengeMockCellDelegate when one is assigned;
 * ChallengeTab sets it to challenge every user in its list at once.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using TMPro;
using EnhancedUI.EnhancedScroller;
using net.fendenor.gaminglib.util;
using UnityEngine.UI;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy 
{
public class ChallengeMockCell : EnhancedScrollerCellView
{
    public delegate void ChallengeMockCellDelegate();
    public ChallengeMockCellDelegate challengeMockCellDelegate;

    public void ChallengeButtonPressed()
    {
        if (challengeMockCellDelegate != null)
        {
            challengeMockCellDelegate();
        }
    }
}
}
