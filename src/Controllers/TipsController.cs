/*
 * Shows one tip chosen at random from the inspector list and hides the rest; an empty or missing
 * list does nothing.
 */
using FS.Controllers;
using UnityEngine;

namespace MatchThree.Controllers
{
    public class TipsController : AbstractController<TipsController>
    {
        [SerializeField] private GameObject[] tips = default;
        private System.Random rng;
        
        void Start()
        {
            if (tips == null || tips.Length == 0)
            {
                return;
            }

            // The seed is whole seconds since startup.
            rng = new System.Random((int)Time.realtimeSinceStartup);

            int which = rng.Next(tips.Length);

            for (int i = 0; i < tips.Length; i++)
            {
                tips[i].SetActive(i == which);
            }
        }
    }
}
