namespace Wellezo.Dravalin.Services.Common
{
    /// <summary>
    /// A player's id on a social network (the network is a Snid).
    /// </summary>
    public struct Snuid
    {
        public Snuid(string value) : this()
        {
            Value = value;
        }

        public string Value { get; private set; }

        public override string ToString()
        {
            return Value;
        }
    }
}
