/*
 * Shows a floating hint. ShowText places the message at the object's resting spot, makes it opaque
 * and active, and records the time. For delay seconds Update holds the hint still. It then moves
 * the hint up by floatDistance at speed units per second, fading alpha by the distance left, and
 * finally hides it and puts it back.
 */
using TMPro;
using UnityEngine;

namespace MatchThree.UI.Behaviours
{
    public class HintTextBehaviour : MonoBehaviour
    {
        [SerializeField]
        private float delay = 1.5f;

        [SerializeField]
        private float speed = 5.0f;

        [SerializeField]
        private float floatDistance = 5.0f;

        private TextMeshProUGUI text;

        private Vector2 originalPosition;

        private Vector2 target;

        private float hintDisplayTime;

        public TextMeshProUGUI Text
        {
            get
            {
                if (text == null)
                {
                    text = GetComponent<TextMeshProUGUI>();
                }

                return text;
            }
        }

        private void Start()
        {
        }

        public void ShowText(string message)
        {
            // A hint still showing is snapped back first, so a new hint doesn't take a half-risen
            // spot as its start.
            if (gameObject.activeInHierarchy)
            {
                transform.position = originalPosition;
            }

            originalPosition = transform.position;

            gameObject.SetActive(true);

            target = new Vector2(originalPosition.x, originalPosition.y + floatDistance);

            Text.text = message;

            // Text was read just above, so the cached field that SetAlpha uses is set by now.
            SetAlpha(255);

            hintDisplayTime = Time.timeSinceLevelLoad;
        }

        private void SetAlpha(byte value)
        {
            var color = (Color32)text.color;
            color.a = value;

            text.color = color;
        }

        private void Update()
        {
            if (Time.timeSinceLevelLoad - hintDisplayTime < delay)
            {
                return;
            }

            var distance = Vector2.Distance(transform.position, target);

            // Alpha follows the share of floatDistance still to go, clamped to 0..255, so it fades
            // from opaque at the start to transparent on arrival.
            SetAlpha((byte)Mathf.Clamp(distance / floatDistance * 255.0f, 0.0f, 255.0f));

            // Arrival counts as within 1 unit; with floatDistance 5 the last alpha set is about 51
            // before the object hides.
            if (distance > 1.0f)
            {
                transform.position = Vector2.MoveTowards(transform.position, target, speed * Time.deltaTime);
            }
            else if (gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
                transform.position = originalPosition;
            }
        }
    }
}
