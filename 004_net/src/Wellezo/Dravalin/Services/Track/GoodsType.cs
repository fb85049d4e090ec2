/*
 * Goods types. Consumable is 0, so it is the default.
 */
namespace Wellezo.Dravalin.Services.Track
{
    public enum GoodsType
    {
        Consumable,
        Durable,
    }
}
