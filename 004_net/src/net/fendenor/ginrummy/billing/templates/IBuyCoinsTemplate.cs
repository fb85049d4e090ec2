/*
 * Declares a buy-coins template. Init takes a BuyCoinsMediator; the template exposes its
 * double-coin, coin and gem items. It lays itself out from CampaignFlags plus coin and gem
 * amounts, selects a tab, and closes.
 */
using System.Collections.Generic;

namespace net.fendenor.ginrummy.billing.templates
{
    public interface IBuyCoinsTemplate : IBackButtonHandler
    {
        IBuyCoinsItem DoubleCoinItem { get; }
        List<IBuyCoinsItem> BuyCoinsItems { get; }
        List<IBuyGemsItem> BuyGemsItems { get; }
        void Init(BuyCoinsMediator mediator);
        void SetupView(CampaignFlags flags, long coin, long gem);
        void SetSelectedTab(bool didOpenForBuyGem);
        void SetDoubleCoinsProduct(ProxyProduct product);
        void Close();
    }
}
