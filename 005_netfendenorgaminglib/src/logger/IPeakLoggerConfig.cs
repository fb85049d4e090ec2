namespace net.fendenor.gaminglib.logger
{
    public enum LogFileType{
        IAP = 0,
        BILLING_LOG,
    }

    /// <summary>
    /// Implicit values run 0 to 3; reordering the members changes their numbers.
    /// </summary>
    public enum LogType
    {
        Debug = 0,
        Info,
        Warning,
        Error
    }
}
