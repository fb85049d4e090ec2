/*
 * Serializable value type holding a gift id, a quantity and an isNewlyGained flag.
 */
using System;

namespace Wellezo.GinRummyPlus.Gifts
{
    /// <summary>
    /// As a struct it copies on assignment, so changing a copy leaves the original as it was.
    /// </summary>
    [Serializable]
    public struct GiftGainedModel
    {
        public int id;
        public int quantity;
        public bool isNewlyGained;
    }
}
