/*
 * One node on the tournament path, drawn with a SpriteRenderer and a text label. SetType stores
 * the node's index and type and redraws it. Gift, coin-pack and chest nodes show their own sprite
 * with the label hidden; Default shows the default sprite and the label. Activate and Deactivate
 * restyle the node as a plain labelled step in the active or inactive text colour. DrawFront and
 * DrawDefault move it between the overlay and default sorting layers. The index only decides
 * whether a chest is mirrored.
 */
using net.fendenor.ginrummy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentWaypoint : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private Sprite defaultSprite;
        [SerializeField] private Sprite coinPackSprite;
        [SerializeField] private Sprite giftSprite;
        [SerializeField] private Sprite bronzeChestSprite;
        [SerializeField] private Sprite silverChestSprite;
        [SerializeField] private Sprite goldenChestSprite;
        [SerializeField] private Sprite inactiveSprite;
        [SerializeField] private TextMeshPro defaultText;
        private WaypointType type;
        private int index;

        private static readonly Color32 ActiveTextColor = new Color32(0xAF, 0x93, 0x5B, 0xFF);
        private static readonly Color32 InactiveTextColor = new Color32(0x85, 0x85, 0x85, 0xFF);

        public void SetType(int newIndex, WaypointType newType)
        {
            index = newIndex;
            type = newType;
            UpdateView();
        }

        /// <summary>
        /// This hides object.GetType, so code holding a TournamentWaypoint gets the WaypointType,
        /// not the runtime type.
        /// </summary>
        public WaypointType GetType()
        {
            return type;
        }

        private void UpdateView()
        {
            // Resets the label and rotation first, so a node given a new type keeps nothing from
            // its previous look.
            defaultText.gameObject.SetActive(false);
            transform.localEulerAngles = new Vector3(0f, 0f, 0f);

            switch (type)
            {
                case WaypointType.Gift:
                    spriteRenderer.sprite = giftSprite;
                    break;
                case WaypointType.CoinPack:
                    spriteRenderer.sprite = coinPackSprite;
                    break;
                case WaypointType.BronzeChest:
                    spriteRenderer.sprite = bronzeChestSprite;
                    // Chests at the indices listed in ShouldRotate are turned 180 degrees around
                    // Y, which mirrors the sprite.
                    if (ShouldRotate())
                    {
                        transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                    }
                    break;
                case WaypointType.SilverChest:
                    spriteRenderer.sprite = silverChestSprite;
                    if (ShouldRotate())
                    {
                        transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                    }
                    break;
                case WaypointType.GoldenChest:
                    spriteRenderer.sprite = goldenChestSprite;
                    if (ShouldRotate())
                    {
                        transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                    }
                    break;
                // Unknown enum values also fall back to the default look with the label shown.
                case WaypointType.Default:
                default:
                    spriteRenderer.sprite = defaultSprite;
                    defaultText.gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Only these four indices mirror: a bronze chest at index 9 is flipped, one at index 8 is
        /// not.
        /// </summary>
        private bool ShouldRotate()
        {
            return (index == 1 || index == 9 || index == 10 || index == 11);
        }

        /// <summary>
        /// Overrides whatever SetType drew: any gift sprite is replaced by the default one, the
        /// mirror rotation is cleared, and the stored type is unchanged.
        /// </summary>
        public void Activate()
        {
            transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            spriteRenderer.sprite = defaultSprite;
            defaultText.gameObject.SetActive(true);
            defaultText.color = ActiveTextColor;
        }

        public void Deactivate()
        {
            transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            spriteRenderer.sprite = inactiveSprite;
            defaultText.gameObject.SetActive(true);
            defaultText.color = InactiveTextColor;
        }

        public void DrawFront()
        {
            // Overlay layer at sorting order 2; DrawDefault reverts to the default layer at order
            // 0.
            spriteRenderer.sortingLayerID = TournamentSceneView.overlayLayerId;
            spriteRenderer.sortingOrder = 2;
        }

        public void DrawDefault()
        {
            spriteRenderer.sortingLayerID = TournamentSceneView.defaultLayerId;
            spriteRenderer.sortingOrder = 0;
        }

        /// <summary>
        /// Returns null when no due-date child exists; the manager relies on this to create one on
        /// demand.
        /// </summary>
        public TournamentGiftDueDate GetDueDate()
        {
            return GetComponentInChildren<TournamentGiftDueDate>();
        }
    }
}
