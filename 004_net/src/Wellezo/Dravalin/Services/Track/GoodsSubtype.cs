/*
 * Goods subtypes. Perpetual is 0, so it is the default.
 */
namespace Wellezo.Dravalin.Services.Track
{
    public enum GoodsSubtype
    {
        Perpetual,
        Null
    }
}
