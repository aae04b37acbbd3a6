/*
 * Handles the single premium product through Unity IAP's codeless listener. Buying it sets
 * remove-ads in player data and tears down the banner. Every purchase result, matched or not, is
 * reported to analytics.
 */
using System;
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DropnUp {
    public class IAPManager : MonoBehaviour {
        [Serializable]
        public struct Products {
            public string premium;
        }
        public static IAPManager Instance;
        public Products products;

        private void Awake() {
            Instance = this;
        }

        public void OnPurchaseCompleted(Product product) {
            // Product ids are matched exactly against the configured premium id.
            if(product.definition.id.Equals(products.premium)) {
                Player.Instance.data.hasRemovedAds = true;
                // Only the showing banner is destroyed; ShowAds now stays false, so no new ads
                // appear.
                AdsManager.Instance.DestroyAds();
            
                DropnUpAnalytics.Instance.OnPurchaseCompleted("Premium", product, 1);
            }
            else {
                // Any other product is logged as "Unknown" with quantity 1.
                DropnUpAnalytics.Instance.OnPurchaseCompleted("Unknown", product, 1);
            }
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
            DropnUpAnalytics.Instance.OnPurchaseFailed(product, reason);
        }

        public void PurchasePremium() {
            CodelessIAPStoreListener.Instance.InitiatePurchase(products.premium);
        }

        /// <summary>
        /// The product's price as the store shows it, in the player's currency, e.g. "$2.99".
        /// Empty while the store does not know the product.
        /// </summary>
        public string GetPriceString(string productId) {
            Product product = CodelessIAPStoreListener.Instance.GetProduct(productId);
            return product != null ? product.metadata.localizedPriceString : string.Empty;
        }
    }
}
