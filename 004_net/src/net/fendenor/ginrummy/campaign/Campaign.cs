/*
 * Holds one purchase campaign that is shown as a web-view popup: its texts, its countdown, its
 * creation time and the proxy products on offer. It is built either from a payment campaign or
 * from a special offer plus its active entry; the caller fills the product list afterwards.
 * PopupUrl is recomputed on every read. The products and the remaining countdown are serialized to
 * JSON, Base64-encoded and appended as the URL fragment, so the page gets current data each time.
 */
using System.Collections.Generic;
using System;
using net.fendenor.ginrummy.billing;
using net.fendenor.gaminglib.util;
using UnityEngine;

namespace net.fendenor.ginrummy.campaign
{
    public class Campaign
    {
        /// <summary>
        /// Member names double as campaign names. GetCampaignType parses strings against them and
        /// the special-offer constructor uses ToString as Name, so renaming a member changes the
        /// expected string.
        /// </summary>
        public enum Type
        {
            none,
            default_campaign,
            close_buy_coins,
            birthday,
            chip_offer,
            not_enough_coins_for_next_bet,
            first_time_purchase,
            double_daily_bonus,
            second_purchase,
            private_table,
            rewarded_ad_video,
            custom_webview
        }

        private List<ProxyProduct> products;
        private string popupUrl;
        /// <summary>
        /// CampaignModel.CheckForBlockedCampaign reads this flag to decide whether a campaign is
        /// re-presented or expired.
        /// </summary>
        public bool isPresentationBlocked;

        /// <summary>
        /// Throws when the campaign or its popup URL is missing. campaign.message is read without a
        /// check, so a null message throws NullReferenceException.
        /// </summary>
        public Campaign(PaymentCampaign campaign)
        {
            if (campaign == null)
            {
                throw new ArgumentNullException("Campaign null payment campaign.");
            }

            if (string.IsNullOrEmpty(campaign.popup_url))
            {
                throw new ArgumentNullException("Campaign null popup url.");
            }

            popupUrl = campaign.popup_url;

            this.Name = campaign.name;
            this.PopupName = string.Empty;
            this.IconUrl = campaign.icon_url;
            this.Countdown = campaign.countdown;
            this.HeaderText = campaign.message.header;
            this.DescriptionText = campaign.message.description;
            this.ButtonText = campaign.message.button;
            // CreateTime marks the start of the countdown. PrepareUrl and CheckForBlockedCampaign
            // measure elapsed local time from it.
            this.CreateTime = DateTime.Now;

            products = new List<ProxyProduct>();

            isPresentationBlocked = false;
        }

        /// <summary>
        /// activeOffer is read without a null check for the countdown. The name comes from the
        /// campaign type, not from the offer.
        /// </summary>
        public Campaign(SpecialOffer offer, ActiveSpecialOffer activeOffer, Type campaignType)
        {
            if (offer == null)
            {
                throw new ArgumentNullException("Campaign invalid offer.");
            }

            if (string.IsNullOrEmpty(offer.popup_url))
            {
                throw new ArgumentNullException("Campaign null popup url.");
            }

            popupUrl = offer.popup_url;

            this.Name = campaignType.ToString();
            this.PopupName = offer.popup_name;
            this.IconUrl = offer.icon_url;
            this.Countdown = activeOffer.countdown;
            this.HeaderText = offer.message.header;
            this.DescriptionText = offer.message.description;
            this.ButtonText = offer.message.button;
            this.CreateTime = DateTime.Now;

            products = new List<ProxyProduct>();

            isPresentationBlocked = false;
        }

        /// <summary>
        /// Only the product list is set up, so the texts stay null and Countdown stays zero, since
        /// their setters are private.
        /// </summary>
        public Campaign()
        {
            products = new List<ProxyProduct>();
        }

        public List<ProxyProduct> Products { get { return products; } }
        /// <summary>
        /// Not a stored value: each read rebuilds the URL, so two reads a second apart can differ
        /// in the countdown they carry.
        /// </summary>
        public string PopupUrl { get { return PrepareUrl(); }}
        public string HeaderText { get; private set; }
        public string DescriptionText { get; private set; }
        public string ButtonText { get; private set; }
        public string Name { get; private set; }
        public string PopupName { get; private set; }
        public string IconUrl { get; private set; }
        public int Countdown { get; private set; }
        public DateTime CreateTime { get; private set; }
        /// <summary>
        /// CampaignModel.GetCurrentCampaignName uses this to pick a campaign that has no products.
        /// </summary>
        public bool HasNoSpecialProduct { get { return this.products == null || this.products.Count == 0; } }

        /// <summary>
        /// The store ids of the campaign's products, in the order of Products.
        /// </summary>
        public string[] ProductIds { get { return products.ConvertAll(product => product.Identifier).ToArray(); } }

        /// <summary>
        /// The store is asked only while some product has no store product attached yet.
        /// </summary>
        public bool IsQueryBillingProductsNeeded()
        {
            return products.Exists(product => product != null && product.BillingProduct == null);
        }

        /// <summary>
        /// Attaches each store product to the campaign products with the same identifier; store
        /// products that match none are dropped.
        /// </summary>
        public void SetBillingProducts(BillingUnityLibraries.BillingProduct[] billingProducts)
        {
            // Checks every campaign product against every store product. If several campaign
            // products share an identifier, all of them get the store product. A later store
            // product with the same identifier overwrites an earlier one.
            foreach (BillingUnityLibraries.BillingProduct billingProduct in billingProducts)
            {
                foreach (ProxyProduct product in products)
                {
                    if (product != null && product.Identifier == billingProduct.Identifier)
                    {
                        product.BillingProduct = billingProduct;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a name to its enum member by exact, case-sensitive match; null, empty or unknown
        /// names give none. Example: "birthday" gives birthday, while "Birthday" gives none.
        /// </summary>
        public static Type GetCampaignType(string campaignName)
        {
            if (string.IsNullOrEmpty(campaignName))
            {
                return Type.none;
            }

            // Checking first keeps Enum.Parse from throwing on an unknown name.
            bool isDefined = Enum.IsDefined(typeof(Type), campaignName);

            if (!isDefined)
            {
                return Type.none;
            }

            Type type = (Type)Enum.Parse(typeof(Type), campaignName);

            return type;
        }

        private string PrepareUrl()
        {
            CampaignPopupProducts campaignPopupProducts = new CampaignPopupProducts();

            // Null products are skipped, so the JSON lists only real products, in Products order.
            foreach (ProxyProduct product in products)
            {
                if (product != null)
                {
                    CampaignPopupProduct campaignPopupProduct = new CampaignPopupProduct();
                    campaignPopupProduct.store_id = product.Identifier;
                    campaignPopupProduct.price = CommonUtil.FormatAmount(product.Price);
                    campaignPopupProduct.currency = product.Currency;
                    campaignPopupProduct.title = product.Amount;
                    campaignPopupProduct.old_title = product.OldAmount;

                    campaignPopupProducts.products.Add(campaignPopupProduct);
                }
            }

            // Remaining seconds are Countdown minus the whole seconds elapsed since creation. For
            // example, Countdown 3600 read 90.7 s after creation gives 3600 - 90 = 3510. The value
            // is not clamped, so it can go negative.
            campaignPopupProducts.countdown = this.Countdown - (int)(DateTime.Now - CreateTime).TotalSeconds;

            string productsJson = JsonUtility.ToJson(campaignPopupProducts);
            byte[] jsonBytes = System.Text.Encoding.UTF8.GetBytes(productsJson);
            string base64String = System.Convert.ToBase64String(jsonBytes);

            // The payload travels in the fragment after '#', as Base64 of the UTF-8 JSON.
            return string.Format("{0}#{1}", popupUrl, base64String);
        }

        /// <summary>
        /// JsonUtility serializes public fields by name, so these field names become the JSON keys
        /// and renaming one changes the payload.
        /// </summary>
        [Serializable]
        private class CampaignPopupProducts
        {
            public int countdown;
            public List<CampaignPopupProduct> products = new List<CampaignPopupProduct>();
        }

        [Serializable]
        private class CampaignPopupProduct
        {
            public string store_id;
            public string price;
            public string currency;
            public string title;
            public string old_title;
        }
    }
}
