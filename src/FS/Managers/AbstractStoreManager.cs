using UnityEngine.Purchasing;

namespace FS.Managers
{
    /// <summary>
    /// A store to buy products from; the result of each purchase attempt goes to the callback
    /// given to Init.
    /// </summary>
    public abstract class AbstractStoreManager
    {
        public delegate void OnPurchaseResult(bool isSuccessful, string productId);

        public abstract void Init(OnPurchaseResult onPurchaseResult);
        public abstract void BuyProduct(string productId);
        public abstract bool HasPurchasedProduct(string productId);
        public abstract Product GetProductById(string productId);
    }
}
