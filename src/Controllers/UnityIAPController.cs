using UnityEngine;
using FS.Managers;
using FS.Controllers;
using FS.Events;
using MatchThree.Store.Listeners;
using MatchThree.UI.Controllers;

namespace MatchThree.Controllers{
    /// <summary>
    /// Routes purchases through one store manager and forwards the result to a caller callback, the
    /// ads flag and the shop panel.
    /// </summary>
    public class UnityIAPController: AbstractController<UnityIAPController>{

        private AbstractStoreManager.OnPurchaseResult onPurchase;
        private AbstractStoreManager storeManager;

        void Start()
        {
            //if you have multiple stores, store the selected one AbstractStorManager variable
             SetManager(new MatchThreeStoreManager());
        }

        /// <summary>
        /// Sets the manager that will be used for buying items.
        /// If you have multiple IAP stores, you can choose beforehand from what store to buy from.
        /// </summary>
        /// <param name="storeManager">Store manager.</param>
        public void SetManager(AbstractStoreManager storeManager){
            // SetManager must run before BuyProduct, HasProduct or GetProductPrice, since they all
            // dereference storeManager.
            this.storeManager = storeManager;
            storeManager.Init(OnPurchaseResult);
        }

		/// <summary>
		/// Proccesses result of buying an item.
		/// </summary>
        private void OnPurchaseResult(bool isSuccessful, string productId){
            if(onPurchase != null){
                onPurchase(isSuccessful, productId);
            }
            if(isSuccessful){
                GameDataController.Instance.AdsDisabled = true;
            }
            InAppShopController.Instance.HideInAppPanel();
        }

        /// <summary>
        /// Buy the specified productId and onPurchase.
        /// </summary>
        /// <param name="productId">Product identifier.</param>
        /// <param name="onPurchase">On purchase.</param>
        public void BuyProduct(string productId, AbstractStoreManager.OnPurchaseResult onPurchase = null){
            // Only one callback is held, so a second BuyProduct before the first result arrives
            // replaces the first caller's callback.
            this.onPurchase = onPurchase;
            storeManager.BuyProduct(productId);
        }

        /// <summary>
        /// Checks if user bought the specific product with the specified productId.
        /// </summary>
        public bool HasProduct(string productId){
            return storeManager.HasPurchasedProduct(productId);
        }

        /// <summary>
        /// Gets the product price.
        /// </summary>
        public string GetProductPrice(string productId){
            // Throws if the product id is unknown to the store manager and it returns null.
            return storeManager.GetProductById(productId).metadata.localizedPrice.ToString();
        }

    }
}
