/*
 * Serializable value type with public id, description and group fields.
 */
using System;
namespace Wellezo.GinRummyPlus.Gifts
{
    /// <summary>
    /// Because it is a struct, assigning it copies the fields.
    /// </summary>
    [Serializable]
    public struct GiftAllModel
    {
        public int id;
        public string description;
        public int group;
    }
}
