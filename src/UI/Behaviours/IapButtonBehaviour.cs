/*
 * Labels a purchase button with the price of the product named by code, and buys that product on
 * click. The button stays disabled while a purchase runs and is enabled again only if the purchase
 * fails.
 */
using FS.Behaviours;
using FS.Controllers;
using FS.Managers;
using MatchThree.Controllers;
using TMPro;
using UnityEngine.UI;

namespace MatchThree.UI.Behaviours
{
    public class IAPButtonBehaviour : AbstractMonoBehaviour
    {
        public string code;

        private Button button;

        private TextMeshProUGUI text;

        public TextMeshProUGUI Text
        {
            get
            {
                if (text == null)
                {
                    text = GetComponentInChildren<TextMeshProUGUI>(true);
                }

                return text;
            }
        }

        public Button Button
        {
            get
            {
                if (button == null)
                {
                    button = GetComponent<Button>();
                }

                return button;
            }
        }

        private void Start()
        {
            Text.text = AbstractController<UnityIAPController>.Instance.GetProductPrice(code);
            Button.onClick.AddListener(BuyProduct);
        }

        public void BuyProduct()
        {
            // Turning the component off stops further clicks until the purchase callback runs.
            Button.enabled = false;
            AbstractController<UnityIAPController>.Instance.BuyProduct(code, (isSuccess, productId) => {
                // A successful purchase leaves the button off for good.
                Button.enabled = !isSuccess;
            });
        }
    }
}
