/*
 * Abstract base for a grid cell view that can move, be bound to a Cell model, and be clicked,
 * fall, fold or be matched. IsBusy and IsMatched route to protected hooks that subclasses must
 * supply, while highlighting and replacing do nothing by default and animation reporting returns
 * false.
 */
using MatchThree.Grid.Models;
using UnityEngine;

namespace MatchThree.Behaviours
{
    public abstract class CellBehaviour : MovableObjectBehaviour, IGridItem
    {
        protected abstract bool isCellBusy();

        public virtual bool IsBusy => isCellBusy();

        protected abstract bool isCellMatched();
        public abstract void Click();
        public abstract void Fall(Vector2 to);
        public abstract void Fold(GameObject to);
        public abstract void Match(bool force = false);
        public abstract void Bind(Cell model);
        public abstract void UnBind();
        public abstract Cell GetModel();
        public abstract int GetX();
        public abstract int GetY();
        public abstract void SetX(int x);
        public abstract void SetY(int y);

        public virtual bool IsMatched => isCellMatched();
        
        public virtual bool IsPlayingAnimations()
        {
            return false;
        }

        public virtual void Highlight()
        {
        }

        public virtual void Replace()
        {
        }
    }
}
