using System;
using System.Collections;
using System.Collections.Generic;
using FS.Controllers;
using FS.Events;
using FS.Helpers;
using MatchThree.Grid.Models;
using MatchThree.Models;
using MatchThree.UI.Events;
using UnityEngine;

namespace MatchThree.Controllers.Grid
{
    /// <summary>
    /// Owner of the level's board: builds the compound grid from the level data, drives it every
    /// frame, turns swipes into moves and used power-ups into blasts, and tears the board down for
    /// the next level.
    /// </summary>
    public class MatchGridController : AbstractController<MatchGridController>
    {
        [SerializeField] private string[] cellTypes;
        [SerializeField] private Vector2 gridCenter;

        private CompoundGrid grid;
        private Vector2 cellSize;
        /// <summary>
        /// The input sends a swipe on every frame the finger moves, so only the first one of a
        /// touch makes a move.
        /// </summary>
        private bool isSwipeHandled;
        private Action<ScreenSwipeEvent> onScreenSwipe;
        private Action<PowerUpUsedEvent> onPowerUpUsed;

        private Dictionary<PowerUp, Cell.SpecialType> powerUpToSpecialType = new Dictionary<PowerUp, Cell.SpecialType>()
        {
            { PowerUp.ROW, Cell.SpecialType.HORIZONTAL_BOMB },
            { PowerUp.COLUMN, Cell.SpecialType.VERTICAL_BOMB },
            { PowerUp.BOMB, Cell.SpecialType.BOMB },
            { PowerUp.TYPE, Cell.SpecialType.TYPE_BOMB }
        };

        public CompoundGrid Grid => grid;

        /// <summary>
        /// Runs after LevelController has loaded the level and before ScoreController reads the
        /// grid. The matcher must know the grid before Create, which already asks it for matches.
        /// </summary>
        void Start()
        {
            grid = new CompoundGrid(cellTypes, LevelController.Instance.LevelData, gridCenter);
            cellSize = ObjectPool.Instance.GetCellSize();

            onScreenSwipe = OnScreenSwipe;
            onPowerUpUsed = OnPowerUpUsed;
            EventManager.Subscribe(onScreenSwipe);
            EventManager.Subscribe(onPowerUpUsed);

            ThreadController.Instance.Grid = grid;
            grid.Create();
        }

        void Update()
        {
            if (Input.touchCount == 0)
            {
                isSwipeHandled = false;
            }

            grid.Update();
        }

        public bool IsBoardBusy()
        {
            return grid.IsCompoundBoardBusy();
        }

        /// <summary>
        /// Busy while the board resolves, the boss casts or the laser fires.
        /// </summary>
        public bool IsLevelBusy()
        {
            return IsBoardBusy() || LevelController.Instance.IsBusy();
        }

        public Vector2 GridPosToWorld(Position position)
        {
            return grid.InputGameObjectsGrid.Grid2D[position.X, position.Y].transform.position;
        }

        /// <summary>
        /// The cell under the touch's start swaps with its neighbour in the swipe's direction.
        /// </summary>
        private void OnScreenSwipe(ScreenSwipeEvent evnt)
        {
            if (isSwipeHandled)
            {
                return;
            }
            isSwipeHandled = true;

            Vector2 world = Camera.main.ScreenToWorldPoint(evnt.StartPosition);
            Vector2 origin = GridPosToWorld(new Position(0, 0));
            Position first = new Position(Mathf.RoundToInt((world.x - origin.x) / cellSize.x),
                Mathf.RoundToInt((world.y - origin.y) / cellSize.y));
            Position second = new Position(first.X, first.Y);

            switch (evnt.SwipeDirection.Heading)
            {
                case Direction.HEADING_UP:
                    second.Y++;
                    break;
                case Direction.HEADING_DOWN:
                    second.Y--;
                    break;
                case Direction.HEADING_LEFT:
                    second.X--;
                    break;
                case Direction.HEADING_RIGHT:
                    second.X++;
                    break;
            }

            if (IsOnBoard(first) && IsOnBoard(second) && grid.CanSwap(first, second))
            {
                grid.MakeMove(first, second);
            }
        }

        private bool IsOnBoard(Position position)
        {
            Position size = grid.CellModelsGrid.Size();
            return position.X >= 0 && position.X < size.X && position.Y >= 0 && position.Y < size.Y;
        }

        /// <summary>
        /// The power-up fires on a random plain cell, and is spent only when the board is idle to
        /// take it.
        /// </summary>
        private void OnPowerUpUsed(PowerUpUsedEvent evnt)
        {
            if (IsLevelBusy())
            {
                return;
            }

            List<Cell> targets = Randomizer.GetRandomElementsIn2DArray(grid.CellModelsGrid.Grid2D.Cells, 1,
                cell => cell != null && cell.IsMatchable() && !cell.IsSpecial && !cell.IsColored && !cell.IsDelivery);
            if (targets.Count == 0)
            {
                return;
            }

            grid.MatchPowerUp(powerUpToSpecialType[evnt.PowerUp], targets[0]);
            GameDataController.Instance.UsePowerUp(evnt.PowerUp);
        }

        /// <summary>
        /// Spawns count random power-ups, perCycle at a time, explodes each batch and waits for the
        /// board to settle, then runs then.
        /// </summary>
        public IEnumerator SpawnRandomPowerUp(int count, int perCycle, IEnumerator then)
        {
            while (count > 0)
            {
                int spawnCount = Mathf.Min(count, perCycle);
                count -= spawnCount;
                grid.SpawnRandomPowerUp(spawnCount);
                yield return grid.ExplodePowerUps();

                while (grid.IsCompoundBoardBusy())
                {
                    yield return null;
                }
            }

            yield return then;
        }

        /// <summary>
        /// Teardown for the next level: the board goes back to the pool and the matcher forgets
        /// the strategies sized for it.
        /// </summary>
        public void CleanUp()
        {
            EventManager.Unsubscribe(onScreenSwipe);
            EventManager.Unsubscribe(onPowerUpUsed);
            grid.Destroy();
            ThreadController.Instance.CleanUp();
        }
    }
}
