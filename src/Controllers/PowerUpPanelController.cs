using System;
using FS.Controllers;
using MatchThree.Models;
using TMPro;
using UnityEngine;

namespace MatchThree.Controllers
{
    /// <summary>
    /// Shows how many of each power-up the player owns on the power-up buttons.
    /// </summary>
    public class PowerUpPanelController : AbstractController<PowerUpPanelController>
    {
        [Serializable]
        public struct PowerUpCount
        {
            public PowerUp powerUp;
            public TextMeshProUGUI count;
        }

        [SerializeField] private PowerUpCount[] counts;

        /// <summary>
        /// Refreshed every frame, so the counts follow uses on the board as well as purchases.
        /// </summary>
        private void Update()
        {
            UpdateUI();
        }

        public void UpdateUI()
        {
            foreach (PowerUpCount powerUpCount in counts)
            {
                powerUpCount.count.text = GameDataController.Instance.GetPowerUpCount(powerUpCount.powerUp).ToString();
            }
        }
    }
}
