/*
 * On a successful get-all response, replaces the GiftManager gift list with the received entries,
 * each starting at quantity zero. A failed response leaves the list unchanged.
 */
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftGetAllResponseCommand : Command
    {
        [Inject]
        public GiftGetAllResponse GiftGetAllResponse { get; set; }

        [Inject]
        public GiftManager GiftManager { get; set; }

        public override void Execute()
        {
            if (GiftGetAllResponse.isSuccess())
            {
                GiftManager.SetGifts(GiftGetAllResponse.gifts);
            }
        }
    }
}
