using FS.Managers;
using MatchThree.Controllers;
using MatchThree.Models;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace MatchThree.Store.Listeners
{
    /// <summary>
    /// Store manager over Unity IAP: opens the store with the products of
    /// MatchThreeProductSettings, grants a paid product and reports every purchase attempt to the
    /// callback given to Init.
    /// </summary>
    public class MatchThreeStoreManager : AbstractStoreManager, IStoreListener
    {
        private OnPurchaseResult onPurchaseResult;
        private IStoreController controller;

        public override void Init(OnPurchaseResult onPurchaseResult)
        {
            this.onPurchaseResult = onPurchaseResult;

            List<Product> products = new List<Product>();
            foreach (MatchThreeProductSettings.ProductContents contents in MatchThreeProductSettings.Instance.GetAllProducts())
            {
                Product product = new Product();
                product.definition.id = contents.productId;
                product.metadata.localizedPrice = (decimal)contents.price;
                products.Add(product);
            }
            UnityPurchasing.Initialize(this, products);
        }

        public override void BuyProduct(string productId)
        {
            controller.InitiatePurchase(productId);
        }

        public override bool HasPurchasedProduct(string productId)
        {
            return GameDataController.Instance.HasPurchasedProduct(productId);
        }

        public override Product GetProductById(string productId)
        {
            return controller.products.WithID(productId);
        }

        public void OnInitialized(IStoreController controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Called by the store only for a paid purchase: the product is recorded and its contents
        /// granted before the caller hears of it.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            string productId = e.purchasedProduct.definition.id;
            MatchThreeProductSettings.ProductContents contents = Array.Find(
                MatchThreeProductSettings.Instance.GetAllProducts(), p => p.productId == productId);

            GameDataController.Instance.ProductPurchased(productId);
            GameDataController.Instance.AquireGold(contents.gold);
            foreach (PowerUp powerUp in Enum.GetValues(typeof(PowerUp)))
            {
                GameDataController.Instance.AquirePowerUp(powerUp, contents.powerUps);
            }

            onPurchaseResult(true, productId);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            onPurchaseResult(false, product.definition.id);
        }
    }
}
