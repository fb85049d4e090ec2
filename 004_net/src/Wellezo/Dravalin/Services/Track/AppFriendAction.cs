/*
 * Friend action kinds. Add is 0, so it is the default.
 */
namespace Wellezo.Dravalin.Services.Track
{
    public enum AppFriendAction
    {
        Add,
        Remove
    }
}
