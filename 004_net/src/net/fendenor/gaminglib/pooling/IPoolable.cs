namespace net.fendenor.gaminglib.pooling {

    /// <summary>
    /// An object a pool hands out more than once; Restore clears it when it is returned.
    /// </summary>
    public interface IPoolable {
        void Restore();
    }
}
