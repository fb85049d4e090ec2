/*
 * Value type carrying a single opened flag, which is false by default.
 */
namespace Wellezo.GinRummyPlus.Signals
{
    public struct ChestPanelState
    {
        public bool opened;
    }
}
