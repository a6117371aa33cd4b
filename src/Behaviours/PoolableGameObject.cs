using MatchThree.Grid.Models;
using UnityEngine;

namespace MatchThree.Behaviours
{
    /// <summary>
    /// Plain pooled object (backgrounds, frames, spawners) that sits in a static grid slot. It is
    /// free while its GameObject is inactive.
    /// </summary>
    public class PoolableGameObject : MonoBehaviour, Poolable, IGridItem
    {
        private int x;
        private int y;

        public void Init()
        {
        }

        public virtual void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        public void Return()
        {
            SetActive(false);
        }

        public int GetX()
        {
            return x;
        }

        public int GetY()
        {
            return y;
        }

        public void SetX(int x)
        {
            this.x = x;
        }

        public void SetY(int y)
        {
            this.y = y;
        }
    }
}
