/*
 * Fades a pooled TextMeshPro text from startAlpha toward endAlpha in fixed time steps and clears
 * it once fadeTime has elapsed. SetActive(true) computes the alpha drop per step and restarts both
 * timers. Update lowers the alpha once per elapsed step and calls SetActive(false) after the full
 * fade time.
 */
using TMPro;
using TMPro.Examples;
using UnityEngine;

namespace MatchThree.UI.Behaviours
{
    public class FadingTextBehaviour : MonoBehaviour, Poolable
    {
        [SerializeField]
        private float fadeTime = 1.0f;

        [SerializeField]
        private float fadeTimeStep = 1.0f;

        [SerializeField]
        private byte startAlpha = 255;

        [SerializeField]
        private byte endAlpha;

        private TextMeshPro text;
        private VertexJitter vertexJitter;
        private VertexColorCycler colorCycler;

        private float lastFadeChangeTime;
        private float alphaStep;
        private float fadeStart;

        private Color32 originalColor;

        private bool active = false;

        public void Init()
        {
            text = GetComponentInChildren<TextMeshPro>();
        }

        public bool IsActive()
        {
            return active;
        }

        public void Return()
        {
            SetActive(false);
        }

        public void SetActive(bool active)
        {
            this.active = active;

            if(text == null)
            {
                text = GetComponentInChildren<TextMeshPro>();
            }

            if (active)
            {
                // The start alpha is spread over fadeTime / fadeTimeStep steps. With fadeTime 2
                // and fadeTimeStep 0.5, each step removes 63.75, rounded up to 64 when applied.
                alphaStep = startAlpha * (fadeTimeStep / fadeTime);
                fadeStart = Time.timeSinceLevelLoad;
                lastFadeChangeTime = Time.timeSinceLevelLoad;

                Color32 tmpColor = text.color;
                tmpColor.a = startAlpha;
                text.color = tmpColor;
            }
            else
            {
                text.text = string.Empty;
            }
        }

        private void Update()
        {
            if (Time.timeSinceLevelLoad - lastFadeChangeTime > fadeTimeStep)
            {
                lastFadeChangeTime = Time.timeSinceLevelLoad;

                Color32 tmpColor = text.color;
                if (tmpColor.a > 0){
                    // The clamp keeps alpha between endAlpha and startAlpha, so with endAlpha
                    // above zero the text stops fading at that level.
                    tmpColor.a = (byte)Mathf.Clamp(tmpColor.a - Mathf.CeilToInt(alphaStep), endAlpha, startAlpha);
                    text.color = tmpColor;
                }
            }

            if(Time.timeSinceLevelLoad - fadeStart > fadeTime)
            {
                SetActive(false);
            }
        }
    }
}
