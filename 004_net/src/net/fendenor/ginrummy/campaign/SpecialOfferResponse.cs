/*
 * JSON shapes of the special-offer reply: per-type offer descriptions, per-type active entries
 * with countdowns, and the full product list. The fields mirror JSON keys because the reply is
 * read with JsonUtility, which maps public fields by name. SpecialOfferResponse maps a
 * Campaign.Type to the matching field through two switches. A new offer type therefore needs a
 * field in both ActiveOffers and OffersInfo and a case in both switches.
 */
using System;
using net.fendenor.ginrummy.billing;

namespace net.fendenor.ginrummy.campaign
{
    [Serializable]
    public class SpecialOffer
    {
        public ABTest ab_test;
        public string icon_url;
        public string popup_url;
        public string popup_name;
        public SpecialOfferMessage message;
        public SpeacialOfferRules rules;
        public SpecialOfferData custom_data;

        /// <summary>
        /// An offer counts as valid only when it has a popup URL; the Campaign constructors throw
        /// without one.
        /// </summary>
        public bool IsValid { get { return !string.IsNullOrEmpty(popup_url); } }

        /// <summary>
        /// Clearing the URL is enough to make IsValid false, which switches the offer off in the
        /// checks that test it.
        /// </summary>
        public void Invalidate()
        {
            popup_url = null;
        }
    }

    [Serializable]
    public class ActiveSpecialOffer
    {
        public ABTest ab_test;
        public int countdown;
        public int use_count;
        public ActiveSpecialOfferProduct product;

        /// <summary>
        /// Valid only while the countdown is positive; zero or below means expired.
        /// </summary>
        public bool IsValid { get { return countdown > 0; } }
        /// <summary>
        /// Gives null instead of throwing when product or its data is missing.
        /// </summary>
        public string ProductId { get { return (product != null && product.data != null) ? product.data.store_id : null; } }
        /// <summary>
        /// An A/B test counts only when it is present and has a non-empty name.
        /// </summary>
        public bool IsABTestValid { get { return ab_test != null && !string.IsNullOrEmpty(ab_test.name); } }

        public void Invalidate()
        {
            countdown = 0;
        }
    }

    [Serializable]
    public class ActiveSpecialOfferProduct
    {
        public PaymentProduct data;
        public string type;
    }

    [Serializable]
    public class SpeacialOfferRules
    {
        public int session_limit;
        public int use_limit;
        /// <summary>
        /// CampaignModel.CheckChipLost compares the user's chips against this value, requiring them
        /// to be strictly below it.
        /// </summary>
        public int threshold;
    }

    [Serializable]
    public class SpecialOfferMessage
    {
        public string header;
        public string description;
        public string button;
    }

    [Serializable]
    public class SpecialOfferData
    {
        public int day;
    }

    [Serializable]
    public class SpecialOfferResponse
    {
        public SpecialOfferResponseData data;

        /// <summary>
        /// Returns null when data or offers_info is missing, and for any type without a field here,
        /// such as none, default_campaign or custom_webview.
        /// </summary>
        public SpecialOffer GetSpecialOffer(Campaign.Type campaignType)
        {
            if (data == null || data.offers_info == null)
            {
                return null;
            }

            switch (campaignType)
            {
                case Campaign.Type.chip_offer:
                    return data.offers_info.chip_offer;
                case Campaign.Type.close_buy_coins:
                    return data.offers_info.close_buy_coins;
                case Campaign.Type.birthday:
                    return data.offers_info.birthday;
                case Campaign.Type.first_time_purchase:
                    return data.offers_info.first_time_purchase;
                case Campaign.Type.double_daily_bonus:
                    return data.offers_info.double_daily_bonus;
                case Campaign.Type.second_purchase:
                    return data.offers_info.second_purchase;
                case Campaign.Type.private_table:
                    return data.offers_info.private_table;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same mapping as GetSpecialOffer, but over active_offers. Keeping the two switches in
        /// step keeps each offer paired with its active entry.
        /// </summary>
        public ActiveSpecialOffer GetActiveSpecialOffer(Campaign.Type campaignType)
        {
            if (data == null || data.active_offers == null)
            {
                return null;
            }

            switch (campaignType)
            {
                case Campaign.Type.chip_offer:
                    return data.active_offers.chip_offer;
                case Campaign.Type.close_buy_coins:
                    return data.active_offers.close_buy_coins;
                case Campaign.Type.birthday:
                    return data.active_offers.birthday;
                case Campaign.Type.first_time_purchase:
                    return data.active_offers.first_time_purchase;
                case Campaign.Type.double_daily_bonus:
                    return data.active_offers.double_daily_bonus;
                case Campaign.Type.second_purchase:
                    return data.active_offers.second_purchase;
                case Campaign.Type.private_table:
                    return data.active_offers.private_table;
                default:
                    return null;
            }
        }
    }

    [Serializable]
    public class SpecialOfferResponseData
    {
        public ActiveOffers active_offers;
        public OffersInfo offers_info;
        /// <summary>
        /// QuerySpecialOffersCommand hands these to ProductModel and queries the store with their
        /// store_id values, in array order.
        /// </summary>
        public PaymentProduct[] all_products;
    }

    [Serializable]
    public class ActiveOffers
    {
        public ActiveSpecialOffer chip_offer;
        public ActiveSpecialOffer close_buy_coins;
        public ActiveSpecialOffer birthday;
        public ActiveSpecialOffer first_time_purchase;
        public ActiveSpecialOffer double_daily_bonus;
        public ActiveSpecialOffer second_purchase;
        public ActiveSpecialOffer private_table;
    }

    [Serializable]
    public class OffersInfo
    {
        public SpecialOffer chip_offer;
        public SpecialOffer close_buy_coins;
        public SpecialOffer birthday;
        public SpecialOffer first_time_purchase;
        public SpecialOffer double_daily_bonus;
        public SpecialOffer second_purchase;
        public SpecialOffer private_table;
    }
}
