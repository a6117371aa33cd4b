/*
 * Defers deactivation: turning an active object off waits fadeTime seconds (2 by default), then
 * disables the GameObject directly instead of through the base SetActive. Every other call goes
 * straight to the base.
 */
using System.Collections;
using FS.Coroutines.Utils;
using UnityEngine;

namespace MatchThree.Behaviours
{
    public class FadingPoolableGameObject : PoolableGameObject
    {
        [SerializeField] private float fadeTime = 2f;

        public override void SetActive(bool active)
        {
            if (!active && IsActive())
            {
                StartCoroutine(Deactivator());
                
            } else
            {
                base.SetActive(active);
            }
        }

        private IEnumerator Deactivator()
        {
            yield return Yielder.Get(fadeTime);
            gameObject.SetActive(false);
        }
    }
}
