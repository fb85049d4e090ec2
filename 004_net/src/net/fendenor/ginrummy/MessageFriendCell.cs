/*
 * Scroller cell that stores a callback through SetData and calls it when its button is pressed, so
 * SetData must run first.
 */
using System;
using EnhancedUI.EnhancedScroller;

namespace net.fendenor.ginrummy
{
    public class MessageFriendCell : EnhancedScrollerCellView
    {
        private Action cellTappedAction;

        public void SetData(Action cellTappedAction)
        {
            this.cellTappedAction = cellTappedAction;
        }

        public void OnButtonPressed()
        {
            cellTappedAction.Invoke();
        }
    }
}
