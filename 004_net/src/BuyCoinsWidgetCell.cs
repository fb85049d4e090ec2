/*
 * Shows one purchasable product in a shop cell and passes its button press to the owning widget.
 * Setting Product stores it and rewrites the price and amount labels. Nothing happens on a press
 * until Widget is set. The widget can also collect this cell's visuals to hide while loading, and
 * turn the button on or off.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyCoinsWidgetCell : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI amountText;
    [SerializeField] private TextMeshProUGUI priceText;
    [SerializeField] private TextMeshProUGUI savePercentageText;
    [SerializeField] private Button purchaseButton;
    [SerializeField] private Image itemImage;
    [SerializeField] private Image lightImage;
    /// <summary>
    /// Picks the GEMS or COINS suffix for the amount label.
    /// </summary>
    [SerializeField] private bool isGemCell;

    private net.fendenor.ginrummy.billing.ProxyProduct product;
    private BuyCoinsWidget widget;

    public net.fendenor.ginrummy.billing.ProxyProduct Product
    {
        get { return product; }
        set
        {
            product = value;
            RefreshProductView();
        }
    }

    public BuyCoinsWidget Widget
    {
        get { return widget; }
        set { widget = value; }
    }

    private void RefreshProductView()
    {
        // A null product leaves both labels showing their previous text.
        if (product == null)
        {
            return;
        }

        priceText.text = product.PriceFormattedWithCurrency;
        // For example, an Amount of 500 in a gem cell reads "500 GEMS".
        amountText.text = product.Amount + (isGemCell ? " GEMS" : " COINS");
    }

    public void OnButtonPressed()
    {
        if (widget == null)
        {
            return;
        }
        // The widget receives this cell too, so it can act on this particular cell.
        widget.StartPurchaseForProduct(product, this);
    }

    public GameObject[] DisableObjectsForLoadingWidget()
    {
        List<GameObject> list = new List<GameObject>();
        list.Add(itemImage.gameObject);
        list.Add(priceText.gameObject);
        // The save-percentage text and light image are optional, so they are added only when
        // assigned; the item image and price text are always included.
        if (savePercentageText != null)
        {
            list.Add(savePercentageText.gameObject);
        }
        if (lightImage != null)
        {
            list.Add(lightImage.gameObject);
        }
        return list.ToArray();
    }

    public void EnableButtonInteractable()
    {
        purchaseButton.interactable = true;
    }

    public void DisableButtonInteractable()
    {
        purchaseButton.interactable = false;
    }
}
