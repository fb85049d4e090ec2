/*
 * Groups a GameObject with its former parent, former parent canvas and former layer level,
 * alongside a parent canvas.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public struct TutorialObject
    {
        public GameObject tObject;
        public Transform formerParent;
        public Canvas formerParentCanvas;
        public int formerLayerLevel;
        public Canvas parentCanvas;
    }
}
