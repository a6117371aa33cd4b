/*
 * Offers the player extra moves when a level can continue, either paid for with gold or earned by
 * watching a reward video. It closes itself when a reward video stops showing, through a
 * subscription made in Start and removed in OnDestroy.
 */
using FS.Controllers;
using MatchThree.Ads.Controllers;
using MatchThree.Controllers;
using MatchThree.UI.Events;
using System;
using UnityEngine;
using FS.Events;

namespace MatchThree.UI.Behaviours
{
    public class ContinuePanelBehaviour : CloseAwarePanel
    {
        private Action<AdToggledEvent> onAdToggled;

        private void Start()
        {
            if(onAdToggled == null)
            {
                onAdToggled = evnt =>
                {
                    if(evnt.Placement.Equals(AdsController.AdPlacement.REWARD_VIDEO)
                    && !evnt.IsShowing)
                    {
                        OnClose();
                    }
                };
            }

            EventManager.Subscribe(onAdToggled);
        }

        private void OnDestroy()
        {
            EventManager.Unsubscribe(onAdToggled);
        }

        public void OnPurchaseMoves(int cost)
        {
            int gold = GameDataController.Instance.Gold;

            if (gold < cost){
                Debug.Log("You got no money");
                return;
            }

            // Gold is deducted by acquiring a negative amount: with 120 gold and a cost of 50, the
            // balance becomes 70 before the moves are refunded.
            GameDataController.Instance.AquireGold(-cost);
            LevelController.Instance.RefundMove(AdsController.Instance.MovesToReward);

            OnClose();
        }

        public void OnRewardMoves()
        {
            if (AdsController.Instance.HasVideo(AdsController.AdPlacement.REWARD_VIDEO))
            {
                // The panel is not closed here; it closes when the ads controller reports that the
                // reward video has stopped showing.
                AdsController.Instance.ShowRewardVideo();
            }
            else
            {
                Debug.Log("Got no reward ads");
            }
        }
    }
}
