namespace net.fendenor.gaminglib.logger
{
    /// <summary>
    /// How the live log file is archived. NONE is the default, so a config built without a
    /// rotation call never rotates.
    /// </summary>
    public enum RotationStrategy
    {
        NONE,
        DAY,
        FILE_SIZE
    }
}
