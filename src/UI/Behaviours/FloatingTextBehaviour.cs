/*
 * Moves a pooled text upward by upDistance at a randomized speed and hides it on arrival, fading
 * it through a child FadingTextBehaviour at the same time. Init must run first, since it finds the
 * TextMeshPro and the fading child that SetText, SetTextColor and SetActive use. SetActive(true)
 * fixes the target above the current position. SetActive(false) parks the object far off at (999,
 * 999) and empties its text.
 */
using TMPro;
using UnityEngine;

namespace MatchThree.UI.Behaviours
{
    public class FloatingTextBehaviour : FS.Behaviours.AbstractMonoBehaviour, Poolable
    {
        [SerializeField]
        private float speedVariation = 20f;

        [SerializeField]
        private float upDistance = 2f;

        [SerializeField]
        private float speed = 200f;

        private float currentSpeed;

        private Vector2 toPosition;

        private TextMeshPro textMeshPro;

        private FadingTextBehaviour fadingText;

        private bool active;

        private Vector2 farGalaxy = new Vector2(999f, 999f);

        /// <summary>
        /// Set the text.
        /// </summary>
        /// <param name="text">The text content.</param>
        public void SetText(string text)
        {
            textMeshPro.text = text;
        }

        /// <summary>
        /// Set the text color.
        /// </summary>
        /// <param name="color">The <see cref="Color32"/> representing the text's color.</param>
        public void SetTextColor(Color32 color)
        {
            textMeshPro.color = color;
        }

        private void Update()
        {
            if (!active)
            {
                return;
            }

            transform.position = Vector2.MoveTowards(transform.position, toPosition, currentSpeed * Time.deltaTime);

            // MoveTowards never overshoots, so the distance shrinks to zero; stopping within 0.1
            // units ends the flight just before the exact target.
            if(Vector2.Distance(transform.position, toPosition) < 0.1f)
            {
                SetActive(false);
            }
        }

        public void SetActive(bool active)
        {
            this.active = active;

            if (active)
            {
                toPosition = transform.position;
                toPosition.y += upDistance;
                // With the default values, the speed falls between 180 and 220 units per second.
                currentSpeed = Random.Range(speed - speedVariation, speed + speedVariation) ;
            }
            else
            {
                transform.position = farGalaxy;
                textMeshPro.text = string.Empty;
            }

            fadingText.SetActive(active);
        }

        public bool IsActive()
        {
            return active;
        }

        public void Return()
        {
            // Resets the speed before hiding; a later SetActive(true) draws a new random speed
            // anyway.
            currentSpeed = speed;
            fadingText.Return();
            SetActive(false);
        }

        public void Init()
        {
            if(textMeshPro == null) //done once
            {
                textMeshPro = GetComponentInChildren<TextMeshPro>();
                fadingText = GetComponentInChildren<FadingTextBehaviour>();
            }

            toPosition = transform.position;
            toPosition.y += upDistance;
        }
    }
}
