/*
 * Looks up parallax settings by sprite name from the inspector list.
 */
using FS.Controllers;
using MatchThree.Util;
using System.Linq;
using UnityEngine;

namespace MatchThree.Controllers
{
    public class UIController : AbstractController<UIController>
    {
        [SerializeField] private GameObject[] cellQuestIcons = default;
        [SerializeField] private ParallaxConfig[] cfg = default;

        [System.Serializable]
        public struct ParallaxConfig
        {
            public string spriteName;
            public float offSet;
        }

        public ParallaxConfig GetParallaxConfig(string name)
        {
            // Returns the first entry whose name matches; LINQ's First throws when none does.
            return cfg.First(el => el.spriteName.Equals(name));
        }
    }
}
