/*
 * Room tiers with explicit codes 0 to 4, so reordering the members keeps each number.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public enum RoomType
    {
        BEGINNERS = 0,
        ROOKIES = 1,
        SHARKS = 2,
        STARS = 3,
        HIGHROLLERS = 4
    }
}
