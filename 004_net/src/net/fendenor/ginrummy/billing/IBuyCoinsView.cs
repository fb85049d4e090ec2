/*
 * Declares the buy-coins screen that Init ties to a BuyCoinsMediator. It reports how many coin and
 * gem slots it has and takes a ProxyProduct per slot index or for double coins. RefreshView
 * refreshes it.
 */
namespace net.fendenor.ginrummy.billing
{
    public interface IBuyCoinsView
    {
        void Init(BuyCoinsMediator mediator);
        int BuyCoinsItemCount();
        int BuyGemsItemCount();
        void SetProductToBuyCoinsItem(int index, ProxyProduct product);
        void SetProductToBuyGemsItem(int index, ProxyProduct product);
        void SetProductToDoubleCoinsItem(ProxyProduct product);
        void RefreshView();
        string BuyCoinsViewTriggeredBy();
    }
}
