namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// TrackType names the call kind. SerializeData turns the payload into a stored string.
    /// </summary>
    public interface ITrackCall
    {
        string TrackType { get; }
        string SerializeData();
    }
}
