using FS.Coroutines.Utils;
using MatchThree.Controllers;
using MatchThree.Grid.Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MatchThree.Behaviours
{
    /// <summary>
    /// The trail class.
    /// </summary>
    public abstract class TrailBehaviour : MonoBehaviour, Poolable
    {
        /// <summary>
        /// How long this trail lingers before fully disappearing.
        /// </summary>
        [SerializeField]
        private float fadeTime = 0;

        /// <summary>
        /// Whether this is performing or not.
        /// </summary>
        public abstract bool IsPerforming();

        /// <summary>
        /// This is fired on an area select event.
        /// </summary>
        /// <param name="matches">The <see cref="List{Cell}"/> representing pressed <see cref="Cell"/> instances.</param>
        /// <param name="origin">The origin <see cref="Cell"/></param>
        public abstract void StartTrail(List<Cell> matches, Cell origin);        

        /// <summary>
        /// When the tile dragging stops.
        /// </summary>
        public abstract void Stop();

        /// <summary>
        /// This is to clean the current state.
        /// </summary>
        public abstract void Clean();

        /// <summary>
        /// All frame updates.
        /// </summary>
        public abstract void FrameUpdate();

        /// <summary>
        /// All trails are poolable, so implement the <see cref="Poolable"/> interface.
        /// </summary>
        public virtual bool IsActive()
        {
            // Pooled trails count as active while their object is active in the hierarchy.
            return gameObject.activeInHierarchy;
        }

        public void SetActive(bool active)
        {
            // Deactivating an active trail with a positive fade time waits fadeTime seconds before
            // hiding it, so the trail can linger; all other cases switch the object at once.
            if(IsActive() && !active && fadeTime > 0)
            {
                StartCoroutine(Deactivate());
            }
            else
            {
                gameObject.SetActive(active);
            }
        }

        private IEnumerator Deactivate()
        {
            yield return Yielder.Get(fadeTime);
            // Rechecked after the wait because the trail may already have been returned in the
            // meantime.
            if(IsActive())
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returning to the pool hides the object immediately, skipping the fade.
        /// </summary>
        public void Return()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The behaviour's update loop. Overriding here to let the child implementation
        /// have its own frame update without worrying about leftover unity code.
        /// </summary>
        private void Update()
        {
            // Frame updates stop while the level is paused; with no level controller they run
            // normally.
            if (LevelController.Instance != null && LevelController.Instance.IsPaused)
            {
                return;
            }
            
            FrameUpdate();
        }

        public void Init()
        {
        }
    }
}
