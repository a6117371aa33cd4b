using UnityEngine;

namespace MatchThree.UI.Behaviours
{
    /// <summary>
    /// A caption, such as a streak or "purchase successful", that hides itself a while after it
    /// is shown.
    /// </summary>
    public class DisappearingTextBehaviour : MonoBehaviour
    {
        [SerializeField]
        private float showTime = 1.5f;

        private float shownAt;

        public bool IsActive
        {
            get { return gameObject.activeSelf; }
        }

        public void SetActive(bool active)
        {
            shownAt = Time.timeSinceLevelLoad;
            gameObject.SetActive(active);
        }

        private void Update()
        {
            if (Time.timeSinceLevelLoad - shownAt > showTime)
            {
                SetActive(false);
            }
        }
    }
}
