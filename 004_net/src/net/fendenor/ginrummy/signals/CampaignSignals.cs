/*
 * Declares the campaign, offer, buy-coins and rewarded-ad events as stateless subclasses of the
 * strange Signal, so each event is a type of its own. The generic arguments are what a dispatch
 * hands to its listeners.
 */
using net.fendenor.ginrummy.campaign;
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Campaigns, exclusive offers, buy-coins closing and rewarded ads.
    /// </summary>
    public class AddVideoRewardOfferSignal : Signal { }

    public class BuyCoinsManuallyClosedSignal : Signal { }

    public class BuyCoinsWidgetManuallyClosedSignal : Signal { }

    /// <summary>
    /// This is one of five signals here whose only payload is a Campaign.Type; the others are the
    /// popup-dismissed, check, offer-expired and blocked-campaign signals.
    /// </summary>
    public class CampaignCheckFailedSignal : Signal<Campaign.Type> { }

    public class CampaignPopupDismissedSignal : Signal<Campaign.Type> { }

    public class CheckCampaignSignal : Signal<Campaign.Type> { }

    public class CloseBuyCoinsWidgetSignal : Signal { }

    public class DailyBonusDismissedWithoutAdSignal : Signal { }

    public class DailyBonusSignal : Signal { }

    public class ExclusiveOfferAddedSignal : Signal<ExclusiveOfferData> { }

    public class ExclusiveOfferCountChangedSignal : Signal { }

    public class ExclusiveOfferExpiredSignal : Signal<Campaign.Type> { }

    public class GetAdNetworkSignal : Signal { }

    public class PresentBlockedCampaignSignal : Signal<Campaign.Type> { }

    public class QuerySpecialOffersSignal : Signal { }

    /// <summary>
    /// The closed and completed ad signals both carry one string, so a listener tells them apart
    /// only by signal type.
    /// </summary>
    public class RewardedAdClosedSignal : Signal<string> { }

    public class RewardedAdCompletedSignal : Signal<string> { }

    /// <summary>
    /// Carries the campaign link's result status and the chips it gave.
    /// </summary>
    public class ShowCampaignNotificationSignal : Signal<int, long> { }

    public class SpreadFreeCoinsSignal : Signal { }
}
