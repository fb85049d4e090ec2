/*
 * Declares one buy-coins entry: a settable ProxyProduct, its GameObject, display at an index, and
 * setters for discount colour and text, free chip text and a gift box.
 */
using UnityEngine;

namespace net.fendenor.ginrummy.billing.templates
{
    public interface IBuyCoinsItem
    {
        ProxyProduct Product { get; set; }
        GameObject GameObject { get; }
        void ShowItem(int itemIndex);

        void SetDiscountColor(Color color);
        void SetDiscountText(string amount);
        void SetFreeChipText(string chipAmount);
        void SetGiftBox(bool isActive, int index);
    }
}
