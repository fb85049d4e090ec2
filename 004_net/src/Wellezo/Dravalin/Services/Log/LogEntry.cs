namespace Wellezo.Dravalin.Services.Log
{
    /// <summary>
    /// One log line.
    /// </summary>
    public class LogEntry
    {
    }
}
