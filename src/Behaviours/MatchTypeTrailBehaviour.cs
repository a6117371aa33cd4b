/*
 * Chains a type power-up from cell to cell. StartTrail puts the origin cell first in a target
 * list, and each FrameUpdate flies the trail toward the current target, matching it with a sound
 * once within 0.1 units and then taking the next. When the list runs out, Stop matches anything
 * left and deactivates the trail.
 */
using System.Collections.Generic;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Grid.Models;
using UnityEngine;

namespace MatchThree.Behaviours
{
    public class MatchTypeTrailBehaviour : TrailBehaviour
    {
        [SerializeField] private float speed = 50;
        private bool isPerforming;

        private List<CellBehaviour> itemsToMatch = new List<CellBehaviour>();
        private CellBehaviour currentTarget;

        public override void StartTrail(List<Cell> items, Cell origin)
        {
            var originPos = MatchGridController.Instance.Grid.GetGameObjectBehaviour(origin.Position).transform.position;
            this.transform.position = originPos;

            foreach (var item in items)
            {
                var cell = MatchGridController.Instance.Grid.GetGameObjectBehaviour(item.Position);
                if (item.Equals(origin))
                {
                    // The origin goes to the front so it is the first target, and because the
                    // trail starts on it, it is matched on the first FrameUpdate.
                    itemsToMatch.Insert(0, cell);
                } else
                {
                    itemsToMatch.Add(cell);
                }
            }

            // items must hold at least one cell, or index 0 throws.
            currentTarget = itemsToMatch[0];
            itemsToMatch.RemoveAt(0);
            this.isPerforming = true;
        }
        
        public override void FrameUpdate()
        {
            if (!this.isPerforming)
            {
                return;
            }

            // has reached target
            if (Vector2.Distance(this.transform.position, this.currentTarget.transform.position) < 0.1)
            {
                currentTarget.Match();
                AudioController.Instance.PlayRandomTypeSound();
                if (itemsToMatch.Count > 0)
                {
                    currentTarget = itemsToMatch[0];
                    itemsToMatch.RemoveAt(0);
                } else
                {
                    Stop();
                }
                
            }

            // Movement runs after the arrival check, so a newly picked target is approached
            // starting this frame. At speed 50 and 60 frames per second the trail covers about
            // 0.83 units a frame.
            this.transform.position = Vector2.MoveTowards(this.transform.position, currentTarget.transform.position, this.speed * Time.deltaTime);
        }

        public override bool IsPerforming()
        {
            return this.isPerforming;
        }

        public override void Stop()
        {
            // Only cells still waiting in the list are matched here, and currentTarget is not part
            // of it.
            foreach (var cell in itemsToMatch)
            {
                if (!cell.IsMatched)
                {
                    cell.Match();
                }
                
            }

            itemsToMatch.Clear();
            this.isPerforming = false;
            this.SetActive(false);
        }
        
        public override void Clean()
        {
            itemsToMatch.Clear();
            this.isPerforming = false;
            gameObject.SetActive(false);
        }
    }
}
