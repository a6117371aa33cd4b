/*
 * Runs the power-up purchase panel. ShowPanel remembers which power-up is on offer and shows only
 * the matching configured sub-panel with its price. BuyPowerUp later charges that same configured
 * price from the shared gold balance. The two methods share targetPowerUp, so ShowPanel must run
 * before a purchase.
 */
using FS.Controllers;
using MatchThree.Controllers;
using MatchThree.Models;
using MatchThree.UI.Behaviours;
using TMPro;
using UnityEngine;
using System;

namespace MatchThree.Behaviours {
    public class PowerUpShopPanelBehaviour : MonoBehaviour {
        [SerializeField]
        private TextMeshProUGUI gold;
        [SerializeField]
        private DisappearingTextBehaviour purchaseSuccessful;
        [SerializeField]
        private GameObject purchaseFailedPanel;

        /// <summary>
        /// One Inspector entry per power-up, holding the sub-panel to show, its price label and the
        /// price charged.
        /// </summary>
        [Serializable]
        public struct PowerUpPanelConf {
            public PowerUp powerUp;
            public GameObject shopPanel;
            public TextMeshProUGUI priceText;
            public int powerUpPrice;
        }
        [SerializeField]
        private PowerUpPanelConf[] panelsConf;

        private PowerUp targetPowerUp;

        public void ShowPanel(PowerUp powerUp) {
            gold.text = GameDataController.Instance.Gold.ToString();
            targetPowerUp = powerUp;
            // Every entry whose power-up matches is shown; the others are hidden only if they are
            // currently active in the hierarchy.
            foreach (PowerUpPanelConf conf in panelsConf) {
                if (conf.powerUp.Equals(targetPowerUp)) {
                    conf.shopPanel.SetActive(true);
                    conf.priceText.text = conf.powerUpPrice.ToString();
                } else {
                    if (conf.shopPanel.activeInHierarchy) {
                        conf.shopPanel.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first matching entry is used. Gold is spent by acquiring a negative amount, and
        /// three units are granted: 500 gold at price 300 leaves 200. With less gold than the price
        /// nothing is charged and the failure panel opens.
        /// </summary>
        public void BuyPowerUp() {
            foreach (PowerUpPanelConf conf in panelsConf) {
                if (conf.powerUp.Equals(targetPowerUp)) {
                    var gold = GameDataController.Instance.Gold;

                    if (gold >= conf.powerUpPrice) {
                        GameDataController.Instance.AquireGold(-conf.powerUpPrice);
                        this.gold.text = GameDataController.Instance.Gold.ToString();
                        GameDataController.Instance.AquirePowerUp(targetPowerUp, 3);
                        AudioController.Instance.PlayPurchaseSuccess();
                        purchaseSuccessful.SetActive(true);
                        PowerUpPanelController.Instance.UpdateUI();
                    }

                    else {
                        purchaseFailedPanel.SetActive(true);
                    }

                    break;
                }
            }
        }


    }
}
