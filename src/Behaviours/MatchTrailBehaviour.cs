/*
 * Sweeps a line power-up across the screen along the origin cell's row or column, matching each
 * gathered cell once the trail passes it. StartTrail takes the camera's world bounds from viewport
 * corners, starts the trail at one edge and aims it at the opposite one. FrameUpdate advances it
 * at speed units per second, and on arrival Stop force-matches whatever the sweep missed and
 * deactivates the trail.
 */
using System.Collections.Generic;
using FS.Controllers;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Grid.Models;
using static MatchThree.Grid.Models.MatchableGrid<MatchThree.Grid.Models.Cell>;
using UnityEngine;

namespace MatchThree.Behaviours
{
    public class MatchTrailBehaviour : TrailBehaviour
    {
        [SerializeField] private MatchDirection direction;
        [SerializeField] private float speed = 10;
        private Vector2 to;
        private bool isPerforming;
        private List<CellBehaviour> cells = new List<CellBehaviour>();
        private float minX, maxX, minY, maxY;
        /// <summary>
        /// The serialized direction decides the axis: vertical runs bottom to top, and anything
        /// else runs left to right.
        /// </summary>
        public bool IsVertical => MatchDirection.VERTICAL.Equals(direction);
                
        public override void StartTrail(List<Cell> items, Cell origin)
        {
            // Viewport (0,0) and (1,1) are the bottom-left and top-right corners of the main
            // camera's view, so these bounds span the visible screen.
            var leftDown = GetWorldPos(new Vector2(0, 0));
            var rightOuter = GetWorldPos(new Vector2(1, 1));
            this.minX = leftDown.x;
            this.minY = leftDown.y;
            this.maxX = rightOuter.x;
            this.maxY = rightOuter.y;
            
            foreach (var item in items)
            {
                var cell = MatchGridController.Instance.Grid.GetGameObjectBehaviour(item.Position);
                this.cells.Add(cell);
            }

            var originCell = MatchGridController.Instance.Grid.GetGameObjectBehaviour(origin.Position);
            this.transform.position = originCell.transform.position;
            var originPos = MatchGridController.Instance.GridPosToWorld(origin.Position);
            
            if (IsVertical)
            {
                // Only the axis of travel changes, so the trail keeps the origin's x here and its
                // y below.
                this.transform.position = new Vector2(originPos.x, minY);
                this.to = new Vector2(originPos.x, maxY);
            } else
            {
                this.transform.position = new Vector2(minX, originPos.y);
                this.to = new Vector2(maxX, originPos.y);
            
            }
            AudioController.Instance.PlayAxisPowerUpSound();
            this.isPerforming = true;
        }

        public Vector2 GetViewPortPos(Vector2 worldPosition) {
            var cam = Camera.main;
            return cam.WorldToViewportPoint(worldPosition);
        }

        public Vector2 GetWorldPos(Vector2 viewPortPosition) {
            var cam = Camera.main;
            return cam.ViewportToWorldPoint(viewPortPosition);
        }

        public override void FrameUpdate()
        {
            if (!this.isPerforming)
            {
                return;
            }
            
            this.transform.position = Vector2.MoveTowards(this.transform.position, to,
                speed * Time.deltaTime);
            
            // Within 0.1 units of the end the trail stops, and since Stop clears cells, the loop
            // below then has nothing to do.
            if (Vector2.Distance(this.transform.position, this.to) < 0.1 && this.isPerforming)
            {
                Stop();
            }

            foreach (var cell in cells)
            {
                if (cell.IsMatched)
                {
                    continue;
                }
                // A cell counts as passed once the trail is strictly beyond it on either axis. For
                // example, a horizontal trail at x 1.2 matches cells at x 0 and 1 but not one at
                // 1.5. For cells sharing the trail's row or column the other coordinate is equal,
                // so it does not trigger.
                if (this.transform.position.x > cell.gameObject.transform.position.x 
                    || this.transform.position.y > cell.gameObject.transform.position.y)
                {
                    cell.Match();
                }
            }
        }

        public override bool IsPerforming()
        {
            return this.isPerforming;
        }

        public override void Stop()
        {
            foreach (var cell in cells)
            {
                if (!cell.IsMatched)
                {
                    // Passing true forces the match for cells the sweep never reached.
                    cell.Match(true);
                }

            }
            cells.Clear();
            this.isPerforming = false;
            this.SetActive(false);
        }

        public override void Clean()
        {
            cells.Clear();
            this.isPerforming = false;
            gameObject.SetActive(false);
        }
    }
}
