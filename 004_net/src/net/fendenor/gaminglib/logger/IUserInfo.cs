namespace net.fendenor.gaminglib.logger
{
    /// <summary>
    /// The signed-in user as the library sees it.
    /// </summary>
    public interface IUserInfo
    {
        long GetMyUserId();

        bool IsGuest(long uid);
    }
}
