/*
 * Gender values. Male is 0, so default(Gender) is Male, not Unknown.
 */
namespace Wellezo.Dravalin.Services.Track
{    
    public enum Gender
    {
        Male,
        Female,
        Unknown
    }
}
