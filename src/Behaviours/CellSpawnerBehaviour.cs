/*
 * Releases cells into the grid one at a time. DeliverCell moves a cell to the spawner and queues
 * it, and a coroutine started on enable dequeues each task, activates the cell and lets it fall to
 * its destination. IsBusy only counts queued tasks, so it turns false while the last released cell
 * may still be falling.
 */
using System.Collections;
using System.Collections.Generic;
using FS.Coroutines.Utils;
using UnityEngine;

namespace MatchThree.Behaviours
{
    public class CellSpawnerBehaviour : MonoBehaviour
    {
        [SerializeField] private float speed;
        /// <summary>
        /// FIFO order releases cells in the order DeliverCell was called.
        /// </summary>
        private Queue<DeliveryTask> cellsToDeliver = new Queue<DeliveryTask>();
        private Vector2 releasePoint;

        public bool IsBusy => cellsToDeliver.Count > 0;
        
        /// <summary>
        /// Creates delivery task for UnityCell
        /// </summary>
        public void DeliverCell(UnityCellBehaviour cellBehaviour, Vector2 to)
        {
            cellBehaviour.transform.position = transform.position;
            cellsToDeliver.Enqueue(new DeliveryTask(cellBehaviour, to));
        }

        private IEnumerator SpawnCells()
        {
            while (true)
            {
                if (cellsToDeliver.Count > 0)
                {
                    var currentTask = cellsToDeliver.Dequeue();
                    currentTask.CellToDeliver.SetActive(true);
                    // releasePoint is computed here but nothing reads it.
                    releasePoint = transform.position;
                    releasePoint.y -= ObjectPool.Instance.GetCellSize().y;
                    currentTask.CellToDeliver.Fall(currentTask.Destination);
                    // After a release the loop also yields 0.001 s, so releases are spaced about
                    // 0.071 s apart plus frame rounding. The fifth of five queued cells leaves
                    // about 0.28 s after the first.
                    yield return Yielder.Get(0.07f);
                }
                yield return Yielder.Get(0.001f);
            }
        }
        
        /// <summary>
        /// Removes queued tasks
        /// </summary>
        public void Clear()
        {
            // Only queued tasks are dropped, and cells already released keep falling.
            cellsToDeliver.Clear();
        }
        
        private void OnEnable()
        {
            StartCoroutine(SpawnCells());
        }

        private void OnDestroy()
        {
            StopCoroutine(SpawnCells());
        }

        private class DeliveryTask
        {
            
            public UnityCellBehaviour CellToDeliver { get; set; }

            public Vector2 Destination { get; set; }

            public DeliveryTask(UnityCellBehaviour cellBehaviour, Vector2 destination)
            {
                Destination = destination;
                CellToDeliver = cellBehaviour;
            }
        }
    }
}
