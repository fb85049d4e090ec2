namespace net.fendenor.gaminglib.logger
{
    /// <summary>
    /// Receives each log line after it has been written to the log file.
    /// </summary>
    public delegate void LogListener(string message);
}
