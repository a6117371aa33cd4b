/*
 * Plays a bomb power-up. StartTrail places the effect on the origin cell and gathers the affected
 * cell views, and FrameUpdate matches them all at once after fullExplosionDelay, then stops the
 * effect after explosionLifeTime. IsPerforming turns false as soon as the cells are matched, but
 * the effect stays active until the lifetime ends. For example, started at 10.0 s, the cells match
 * after 10.125 s and the effect stops after 10.9 s.
 */
using System.Collections.Generic;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Grid.Models;
using UnityEngine;

namespace MatchThree.Behaviours
{
    public class MatchBombTrailBehaviour : TrailBehaviour
    {
        private const float explosionLifeTime = 0.9f;
        private bool isExploding;
        private float explosionStartTime;
        /// <summary>
        /// StartTrail appends to this list rather than replacing it, so it relies on Stop or Clean
        /// having emptied it.
        /// </summary>
        private List<CellBehaviour> itemsToExplode = new List<CellBehaviour>();
        private float fullExplosionDelay = 0.125f;

        public override void StartTrail(List<Cell> items, Cell origin)
        {
            isExploding = true;
            explosionStartTime = Time.timeSinceLevelLoad;
            this.transform.position = MatchGridController.Instance.Grid.GetGameObjectBehaviour(origin.Position).transform.position;
            foreach (var item in items)
            {
                itemsToExplode.Add(MatchGridController.Instance.Grid.GetGameObjectBehaviour(item.Position));
            }
        }

        public override void FrameUpdate()
        {
            if (!IsActive())
            {
                return;
            }

            // after delay - match cells
            if (Time.timeSinceLevelLoad - explosionStartTime > fullExplosionDelay && itemsToExplode.Count > 0)
            {
                AudioController.Instance.PlayBombPowerUpSound();
                foreach (var cell in itemsToExplode)
                {
                    cell.Match();
                }

                itemsToExplode.Clear();
                isExploding = false;
            }

            if (Time.timeSinceLevelLoad - explosionStartTime > explosionLifeTime)
            {
                Stop();
            }
        }

        public override bool IsPerforming()
        {
            return this.isExploding;
        }

        /// <summary>
        /// Unlike Clean, which sets the GameObject inactive directly, Stop goes through this
        /// object's own SetActive and matches nothing left over.
        /// </summary>
        public override void Stop()
        {
            itemsToExplode.Clear();
            this.isExploding = false;
            this.SetActive(false);
        }

        public override void Clean()
        {
            itemsToExplode.Clear();
            this.isExploding = false;
            gameObject.SetActive(false);
        }
    }
}
