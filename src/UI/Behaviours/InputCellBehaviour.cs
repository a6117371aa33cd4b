/*
 * Links a pooled Unity object to an InputCell model and exposes its grid coordinates. Bind sets
 * the model and Return clears it, so the coordinate methods work only between those calls.
 */
using UnityEngine;

using FS;
using FS.Behaviours;

using MatchThree.Models.Input;
using MatchThree.Grid.Models;

namespace MatchThree.UI.Behaviours
{
    public class InputCellBehaviour : AbstractMonoBehaviour, Poolable, IGridItem
    {
        InputCell model;

        public InputCell Model
        {
            get
            {
                return model;
            }
        }

        public void Bind(InputCell model)
        {
            this.model = model;
        }

        public bool IsActive()
        {
            return gameObject.activeInHierarchy;
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// Deactivates the object first, then drops the model so the pooled instance keeps no old
        /// cell.
        /// </summary>
        public void Return()
        {
            SetActive(false);
            model = null;
        }

        public void Init()
        {
            
        }

        public int GetX()
        {
            return Model.X;
        }

        public int GetY()
        {
            return Model.Y;
        }

        /// <summary>
        /// Writes to the bound model itself, so other holders of that InputCell see the change.
        /// </summary>
        public void SetX(int x)
        {
            Model.X = x;
        }

        public void SetY(int y)
        {
            Model.Y = y;
        }
    }
}
