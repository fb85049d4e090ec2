namespace Wellezo.Dravalin.Services.Common
{
    /// <summary>
    /// A player's id on the tracking service.
    /// </summary>
    public struct Zid
    {
        public Zid(long value) : this()
        {
            Value = value;
        }

        public long Value { get; private set; }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
