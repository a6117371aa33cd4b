/*
 * Shows one difficulty star by swapping its Image between an enabled and a disabled sprite; the
 * Image component is looked up on first use and cached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MatchThree.UI.Behaviours
{
    public class DifficultyStarBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Sprite enabledSprite;
        [SerializeField]
        private Sprite disabledSprite;

        private Image image;

        public Image Image
        {
            get
            {
                if(image == null)
                {
                    image = GetComponent<Image>();
                }
                return image;
            }
        }

        public void SetActive(bool active)
        {
            Image.sprite = active ? enabledSprite : disabledSprite;
        }
    }
}
