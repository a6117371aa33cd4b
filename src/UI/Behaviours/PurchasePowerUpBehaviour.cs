/*
 * Declares a component whose purchase handler and per-frame Update both have empty bodies, so it
 * performs no work.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using FS.Controllers;
using MatchThree.Controllers;

namespace MatchThree.UI.Behaviours
{
    public class PurchasePowerUpBehaviour : MonoBehaviour
    {

        void OnPurchase()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
