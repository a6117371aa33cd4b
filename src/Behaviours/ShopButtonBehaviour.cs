/*
 * Keeps a label showing the player's gold by rewriting it from GameDataController every frame, so
 * any spend or gain appears on the next frame.
 */
using FS.Behaviours;
using FS.Controllers;
using MatchThree.Controllers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MatchThree.Behaviours {
    public class ShopButtonBehaviour : AbstractMonoBehaviour {
        [SerializeField]
        private TextMeshProUGUI gold;

        void Update()
        {
            gold.text = GameDataController.Instance.Gold.ToString();
        }


	}
}
