/*
 * Connects the power-up buttons to their power-ups and decides between using one and offering it
 * in the shop. When the player owns the power-up, a PowerUpUsedEvent is fired; otherwise the level
 * is paused and the shop panel opens for it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FS.Controllers;
using FS.Events;
using MatchThree.Controllers;
using MatchThree.UI.Events;
using MatchThree.Models;
using MatchThree.Behaviours;

namespace MatchThree.UI.Controllers
{
    public class PowerUpShopPanelController : AbstractController<PowerUpShopPanelController>
    {
        [SerializeField] private GameObject basePanel;
        [SerializeField] private GameObject powerUpPanel;

        public void ShowPanelForPowerUp(PowerUp powerUp)
        {
            // The base panel is activated first because GetComponentInChildren skips inactive
            // objects by default.
            basePanel.SetActive(true);
            basePanel.GetComponentInChildren<PowerUpShopPanelBehaviour>().ShowPanel(powerUp);
        }

        void Start()
        {
            // Buttons bind by their order under powerUpPanel: first row, then column, bomb and
            // type, so reordering them in the hierarchy swaps the power-ups, and at least four are
            // required.
            var buttons = powerUpPanel.GetComponentsInChildren<Button>();
            buttons[0].onClick.AddListener(DestroyRowPowerUp);
            buttons[1].onClick.AddListener(DestroyColumnPowerUp);
            buttons[2].onClick.AddListener(BombPowerUp);
            buttons[3].onClick.AddListener(TypePowerUp);
        }

        void UsePowerUp(PowerUp powerUp)
        {
            if (GameDataController.Instance.HasPowerUp(powerUp))
            {
                EventManager.FireEvent<PowerUpUsedEvent>(new PowerUpUsedEvent(powerUp));
            }
            else
            {
                LevelController.Instance.IsPaused = true;
                ShowPanelForPowerUp(powerUp);
            }
        }

        void DestroyRowPowerUp()
        {
            UsePowerUp(PowerUp.ROW);
        }

        void DestroyColumnPowerUp()
        {
            UsePowerUp(PowerUp.COLUMN);
        }

        void BombPowerUp()
        {
            UsePowerUp(PowerUp.BOMB);
        }

        void TypePowerUp()
        {
            UsePowerUp(PowerUp.TYPE);
        }
    }
}
