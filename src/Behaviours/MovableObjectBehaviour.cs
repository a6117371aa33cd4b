/*
 * Moves an object over frames toward a point or a followed GameObject, with an optional gravity
 * ramp on its speed. StartMovement arms the motion and stores a callback. FrameUpdate steps the
 * motion while shouldMove holds, and on the first frame after arrival it runs the callback, snaps
 * to the target and resets state. A paused level freezes this progress, and unbinding runs any
 * pending callback and halts movement where it is.
 */
using System;
using FS.Behaviours;
using FS.Controllers;
using MatchThree.Controllers;
using UnityEngine;

namespace MatchThree.Behaviours
{
    public abstract class MovableObjectBehaviour : AbstractMonoBehaviour
    {
        [SerializeField] protected float gravity = 0.2f;
        [SerializeField] protected float moveSpeed = 0.2f;
        [SerializeField] protected float fallSpeed = 0.2f;
        protected float movementError = 0.01f;
        
        protected bool shouldMove = false;
        protected float currentSpeed = 0f;
        protected bool useGravity = false;
        protected bool isMoving = false;
        /// <summary>
        /// Falls back to moveSpeed while currentSpeed is zero, as it is before any movement.
        /// </summary>
        public float Speed => currentSpeed == 0 ? moveSpeed : currentSpeed;
        private Action callback;
        protected Vector2 moveTo;
        protected GameObject moveToGO;
        public abstract void Move(Vector2 to);
        public abstract void Move(GameObject to);

        protected virtual void MovementFinished()
        {
            // Cleared before it runs, so an unbind after the movement does not fire it again, and a
            // movement the callback starts keeps its own.
            Action finished = callback;
            callback = null;
            finished?.Invoke();
        }

        public override void FrameUpdate()
        {
            if (!shouldMove && !isMoving)
            {
                return;
            }

            if (LevelController.Instance != null && LevelController.Instance.IsPaused)
            {
                return;
            }

            if (shouldMove)
            {
                if (!isMoving)
                {
                    isMoving = true;
                }

                if (useGravity)
                {
                    // Gravity adds per frame, not per second: with gravity and moveSpeed both 0.2,
                    // speed runs 0.4, 0.6, 0.8 over the first frames.
                    currentSpeed += gravity;
                }

                if (moveToGO != null)
                {
                    // A followed GameObject overrides moveTo each frame, so a moving target is
                    // tracked.
                    moveTo = moveToGO.transform.position;
                }
                transform.position = Vector2.MoveTowards(transform.position, moveTo,
                    currentSpeed * Time.deltaTime);
                // Arrival within movementError only clears shouldMove, and the finishing work
                // waits for the next frame's isMoving branch.
                shouldMove = Vector2.Distance(transform.position, moveTo) > movementError;
            } else if (isMoving)
            {
                MovementFinished();
                transform.position = moveTo;
                isMoving = false;
                moveToGO = null;
                moveTo = Vector2.zero;
                currentSpeed = moveSpeed;
            }
        }

        public virtual void StartMovement(Action callback = null)
        {
            shouldMove = true;
            this.callback = callback;
            currentSpeed = moveSpeed;
        }

        public override void OnUnBind()
        {
            // Runs the pending callback, then stops without snapping to the target.
            MovementFinished();
            currentSpeed = moveSpeed;
            shouldMove = false;
            isMoving = false;
            moveToGO = null;
        }
    }
}
