/*
 * Server reply to a chest activation, carrying the chest index and the activated chest's state.
 */
namespace net.fendenor.ginrummy
{
    public class ChestActivateResponse : GinRummyResponse
	{
        public int chestIndex;
        public UserChest activatedChest;
    }
}
