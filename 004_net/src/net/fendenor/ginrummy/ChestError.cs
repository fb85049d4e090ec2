/*
 * Numeric chest error codes; ChestErrorCommand maps each to a message or purchase prompt.
 */
namespace net.fendenor.ginrummy
{
    public class ChestError
    {
        public const int ErrorNoChestOnIndex = 2;
        public const int ErrorNotEnoughGems = 4;
        public const int ErrorCountdownNotEnded = 5;
        public const int ErrorAnotherChestAlreadyActive = 6;
    }
}
