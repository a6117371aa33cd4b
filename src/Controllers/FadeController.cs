using FS.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace MatchThree.Controllers
{
    /// <summary>
    /// Fades a full-screen overlay in and out around scene loads.
    /// </summary>
    public class FadeController : AbstractController<FadeController>
    {
        [SerializeField] private Image overlay;
        [SerializeField] private float fadeDuration = 0.5f;

        private Color color = Color.grey;
        private float maxAlpha = 1.0f;
        private float holdTime = float.MaxValue;
        private float alpha;
        private float targetAlpha;
        private float shownFor;

        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Sets up the next fade: the overlay colour, the alpha it fades in to, and how long it may
        /// stay before it fades out by itself.
        /// </summary>
        public void FadeScreen(float duration, Color color, float alpha)
        {
            holdTime = duration;
            this.color = color;
            maxAlpha = alpha;
        }

        public void FadeIn()
        {
            targetAlpha = maxAlpha;
            shownFor = 0;
        }

        public void FadeOut()
        {
            targetAlpha = 0;
        }

        private void Update()
        {
            if (targetAlpha > 0)
            {
                shownFor += Time.deltaTime;
                if (shownFor > holdTime)
                {
                    FadeOut();
                }
            }

            alpha = Mathf.MoveTowards(alpha, targetAlpha, maxAlpha * Time.deltaTime / fadeDuration);
            Color shown = color;
            shown.a = alpha;
            overlay.color = shown;
        }
    }
}
