using FS.Controllers;
using UnityEngine;

namespace MatchThree.Controllers
{
    /// <summary>
    /// Singleton holding the in-app product catalogue: each product's id, its price and what it
    /// grants. Any paid product also switches ads off (UnityIAPController).
    /// </summary>
    public class MatchThreeProductSettings : AbstractController<MatchThreeProductSettings>
    {
        [System.Serializable]
        public struct ProductContents
        {
            /// <summary>
            /// Also the product's key in PlayerPrefs and in the cloud data, so it must not clash
            /// with their other keys.
            /// </summary>
            public string productId;
            public float price;
            public int gold;
            /// <summary>
            /// How many of each power-up the product gives.
            /// </summary>
            public int powerUps;
        }

        [SerializeField]
        private ProductContents[] products = default;

        public ProductContents[] GetAllProducts()
        {
            return products;
        }
    }
}
