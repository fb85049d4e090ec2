/*
 * Base for carousel cards: notified of carousel movement, front or back status, and screen
 * distance.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public abstract class CarouselItem : MonoBehaviour
    {
        public abstract void CarouselMoved();

        public abstract void InFront();

        public virtual void InBack() {}

        public virtual float Position { get; set; }
    }
}
