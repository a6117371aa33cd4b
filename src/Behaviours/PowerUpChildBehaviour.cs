/*
 * Controls a power-up child object made of two sprite renderers and an animation component, each
 * looked up on first access and then cached. SetActive shows or hides both renderers together,
 * then resets the animation before turning the animator on or off, so each activation starts from
 * a reset state.
 */
using UnityEngine;

namespace MatchThree.Behaviours
{
    public class PowerUpChildBehaviour : FS.Behaviours.AbstractMonoBehaviour
    {
        private SpriteRenderer horizontalRenderer;

        private SpriteRenderer verticalRenderer;

        private UnityAnimationBehaviour unityAnimationBehaviour;

        public UnityAnimationBehaviour UnityAnimationBehaviour
        {
            get
            {
                if(unityAnimationBehaviour == null)
                {
                    unityAnimationBehaviour = GetComponent<UnityAnimationBehaviour>();
                }
                return unityAnimationBehaviour;
            }
        }

        public SpriteRenderer HorizontalRenderer
        {
            get
            {
                if(horizontalRenderer == null)
                {
                    // GetComponentsInChildren also returns a renderer on this object itself,
                    // listed first. The tree must hold at least two renderers: the first is taken
                    // as horizontal and the second as vertical.
                    horizontalRenderer = GetComponentsInChildren<SpriteRenderer>()[0];
                }
                return horizontalRenderer;
            }
        }

        public SpriteRenderer VerticalRenderer
        {
            get
            {
                if(verticalRenderer == null)
                {
                    verticalRenderer = GetComponentsInChildren<SpriteRenderer>()[1];
                }
                return verticalRenderer;
            }
        }

        public void SetActive(bool active)
        {
            HorizontalRenderer.enabled = active;
            VerticalRenderer.enabled = active;

            UnityAnimationBehaviour.Reset();
            UnityAnimationBehaviour.EnableAnimator(active);
        }
    }
}
