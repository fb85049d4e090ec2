/*
 * Represents one emote button in the chat panel. An Initialize method sets it up either as a
 * priced animated cell, which shows a copy of the emote prefab on a green background, or as a free
 * sprite cell on a blue background. It keeps the id, type and price, and passes them to the stored
 * callback when pressed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EmoticonCell : MonoBehaviour
{
    [UnityEngine.SerializeField] Sprite green;
    [UnityEngine.SerializeField] Sprite blue;
    [UnityEngine.SerializeField] Image emote;
    [UnityEngine.SerializeField] Image background;
    [UnityEngine.SerializeField] GameObject animatedParent;
    [UnityEngine.SerializeField] GameObject priceGroup;
    [UnityEngine.SerializeField] TextMeshProUGUI priceTag;

    public delegate void OnPressed(CellType type, int id, int price);

    public enum CellType
    {
        ANIMATED,
        NORMAL
    }

    private int id;
    private CellType type;
    private int priceAmount;
    private OnPressed buttonPressed;

    /// <summary>
    /// Refreshes the price text each time the cell becomes active. This applies to animated cells
    /// only, since sprite cells hide their price group.
    /// </summary>
    private void OnEnable()
    {
        if (type == CellType.ANIMATED)
            priceTag.text = priceAmount.ToString();
    }

    public void InitializeAnimatedCell(int id, GameObject animated, int price, OnPressed buttonPressed)
    {
        this.id = id;
        this.type = CellType.ANIMATED;
        this.priceAmount = price;
        this.buttonPressed = buttonPressed;

        background.sprite = green;
        emote.gameObject.SetActive(false);
        animatedParent.SetActive(true);

        priceGroup.SetActive(true);
        priceTag.text = priceAmount.ToString();

        // Copies the prefab under animatedParent, keeping local values, then lifts it 15 units and
        // resets the parent's scale.
        var animatedGameObject = Instantiate(animated);
        animatedGameObject.transform.SetParent(animatedParent.transform, false);
        animatedGameObject.transform.localPosition += new Vector3(0f, 15f, 0f);
        this.animatedParent.transform.localScale = Vector3.one;
    }

    public void InitializeNormalCell(int id, Sprite sprite, OnPressed buttonPressed)
    {
        this.id = id;
        this.type = CellType.NORMAL;
        this.buttonPressed = buttonPressed;

        background.sprite = blue;
        emote.gameObject.SetActive(true);
        animatedParent.SetActive(false);

        priceGroup.SetActive(false);

        this.emote.sprite = sprite;
        // Sprite cells always report a price of 0 to the callback.
        this.priceAmount = 0;
    }

    public void OnButtonPressed()
    {
        // buttonPressed is set only by the Initialize methods, so one of them must run before a
        // press.
        buttonPressed.Invoke(this.type, this.id, priceAmount);
    }
}
