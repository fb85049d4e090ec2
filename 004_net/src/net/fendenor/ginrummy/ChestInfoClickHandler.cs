/*
 * Turns a tap on the info area into paging: taps left of the screen's horizontal middle go back a
 * page, and all others go forward.
 */
using net.fendenor.ginrummy.util;
using UnityEngine;
using UnityEngine.EventSystems;

namespace net.fendenor.ginrummy
{
    public class ChestInfoClickHandler : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private ChestInfoPageController chestInfoPageController;
        
        public void OnPointerClick(PointerEventData eventData)
        {
            // A tap exactly on the midpoint counts as the right half.
            if (eventData.position.x < ViewUtil.ScreenWidth / 2f)
            {
                chestInfoPageController.OnPreviousPagePressed();
            }
            else
            {
                chestInfoPageController.OnNextPagePressed();
            }
        }
    }
}
